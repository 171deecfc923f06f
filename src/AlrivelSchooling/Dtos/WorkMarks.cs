using AlrivelSchooling.PostDtos;

namespace AlrivelSchooling.Dtos;

/// <summary>Marks saved at once.</summary>
public class WorkMarks
{
    public List<MarkPost> Posts { get; set; }
}
