using AlrivelSchooling.PostDtos;

namespace AlrivelSchooling.Models;

/// <summary>A comment on a student's exam as a whole (a class teacher's remark, an admin comment).</summary>
public class ExamComment
{
    public long Id { get; set; }

    public string StudentId { get; set; }

    public long ExamId { get; set; }

    public string Comment { get; set; }

    public static explicit operator ExamCommentPost(ExamComment c) => c is null ? null : new()
    {
        Id = c.Id, StudentId = c.StudentId, ExamId = c.ExamId, Comment = c.Comment
    };
}
