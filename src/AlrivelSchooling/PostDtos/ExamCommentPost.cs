/*
 * Holds one student's comment on an exam, as posted to the API.
 */
namespace AlrivelSchooling.PostDtos;

public class ExamCommentPost
{
    public long Id { get; set; }

    public string StudentId { get; set; }

    public long ExamId { get; set; }

    public string Comment { get; set; }
}
