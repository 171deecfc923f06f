using AlrivelSchooling.PostDtos;

namespace AlrivelSchooling.Dtos;

/// <summary>A student's marks to analyse.</summary>
public class StatisticPost
{
    public string StudentId { get; set; }

    public List<MarkPost> Marks { get; set; }
}
