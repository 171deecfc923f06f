/*
 * An exam comment as read back, with the exam and student objects as well as their ids.
 */
using AlrivelSchooling.Models;

namespace AlrivelSchooling.ResultDtos;

public class ExamCommentResult
{
    public long Id { get; set; }

    public long ExamId { get; set; }

    public Exam Exam { get; set; }

    public string StudentId { get; set; }

    public Student Student { get; set; }

    public string Comment { get; set; }
}
