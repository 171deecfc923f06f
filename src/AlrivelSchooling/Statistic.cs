using AlrivelSchooling.Dtos;
using AlrivelSchooling.ResultDtos;

namespace AlrivelSchooling;

/// <summary>A student's performance over their marks, in percentages.</summary>
public class Statistic
{
    public StudentDto Student { get; set; }

    public IEnumerable<MarkResult> MarkDtos { get; set; }

    public int Count { get; set; }

    public int Passed { get; set; }

    public double Average { get; set; }

    public int Highest { get; set; }

    public int Lowest { get; set; }

    /// <summary>The symbol of the average.</summary>
    public string Symbol { get; set; }
}
