/*
 * Holds a student's score and comment for a work, as sent when adding or editing a mark.
 */
using AlrivelSchooling.ResultDtos;

namespace AlrivelSchooling.PostDtos;

public class MarkPost
{
    public long Id { get; set; }

    public string WorkId { get; set; }

    public string StudentId { get; set; }

    public int Score { get; set; }

    public string Comment { get; set; }

    /// <summary>
    /// Copies only the ids, score and comment, and drops Work, Student and Percentage; null gives
    /// null.
    /// </summary>
    public static explicit operator MarkPost(MarkResult m) => m is null ? null : new()
    {
        Id = m.Id, WorkId = m.WorkId, StudentId = m.StudentId, Score = m.Score, Comment = m.Comment
    };
}
