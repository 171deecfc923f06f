namespace AlrivelSchooling.PostDtos;

/// <summary>A subject teacher's comment on a student's exam in a class.</summary>
public class SubjectExamCommentPost
{
    public long Id { get; set; }

    public string StudentId { get; set; }

    public long ExamId { get; set; }

    public string ClassId { get; set; }

    public string Comment { get; set; }
}
