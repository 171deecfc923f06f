using AlrivelSchooling.Models;

namespace AlrivelSchooling.Dtos;

/// <summary>A student with a comment entered for it, as the checks show it.</summary>
public class AdminCommentDto
{
    public Student Student { get; set; }

    public ExamComment AdminComment { get; set; }
}
