namespace AlrivelSchooling.PostDtos;

/// <summary>How many consultations the students of a class may have for an exam.</summary>
public class ConsultationDeclarationPost
{
    public long Id { get; set; }

    public string ClassId { get; set; }

    public long ExamId { get; set; }

    public int Possible { get; set; }
}
