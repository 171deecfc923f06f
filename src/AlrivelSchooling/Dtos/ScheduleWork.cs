using AlrivelSchooling.Models;

namespace AlrivelSchooling.Dtos;

/// <summary>A work in a mark schedule: its marks and their highest, lowest and average.</summary>
public class ScheduleWork : Work
{
    public int? HighestMark { get; set; }

    public int? LowestMark { get; set; }

    public double? AverageMark { get; set; }

    public IEnumerable<Mark> Marks { get; set; }
}
