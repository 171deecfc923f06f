namespace AlrivelSchooling.PostDtos;

/// <summary>How many consultations a student had under a declaration.</summary>
public class ConsultationCountPost
{
    public string StudentId { get; set; }

    public long DeclarationId { get; set; }

    public int Actual { get; set; }
}
