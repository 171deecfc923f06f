namespace AlrivelSchooling.PostDtos;

/// <summary>A consultation as stored: the question and, once answered, the answer.</summary>
public class ConsultationPost
{
    public long Id { get; set; }

    public string StudentId { get; set; }

    public string ClassId { get; set; }

    public string TeacherId { get; set; }

    public string Question { get; set; }

    public DateTime PostTime { get; set; }

    public string Answer { get; set; }

    public DateTime? AnswerTime { get; set; }

    public bool IsRead { get; set; }
}
