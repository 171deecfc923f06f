using AlrivelSchooling.Models;

namespace AlrivelSchooling.Dtos;

/// <summary>A student's exam result in a class with its subject comment, or a suggested one where none was added.</summary>
public class CommentEntry
{
    /// <summary>The added comment's id; 0 while the comment is only suggested.</summary>
    public long Id { get; set; }

    public Student Student { get; set; }

    public bool IsSuggested { get; set; }

    public ReportEntry Entry { get; set; }
}
