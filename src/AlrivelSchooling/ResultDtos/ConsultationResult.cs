using AlrivelSchooling.Dtos;

namespace AlrivelSchooling.ResultDtos;

/// <summary>A student's question to a teacher in a class, with the teacher's answer once given.</summary>
public class ConsultationResult
{
    public long Id { get; set; }

    public string StudentId { get; set; }

    public StudentDto Student { get; set; }

    public string ClassId { get; set; }

    public string TeacherId { get; set; }

    public string Question { get; set; }

    public DateTime PostTime { get; set; }

    public string Answer { get; set; }

    public DateTime? AnswerTime { get; set; }

    public bool IsAnswered { get; set; }
}
