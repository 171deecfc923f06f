using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;

namespace AlrivelSchooling.ResultDtos;

/// <summary>A mark with its student and work, and its percentage of the possible mark.</summary>
public class MarkResult
{
    public long Id { get; set; }

    public string WorkId { get; set; }

    public Work Work { get; set; }

    public string StudentId { get; set; }

    public StudentDto Student { get; set; }

    public int Score { get; set; }

    public string Comment { get; set; }

    public int Percentage { get; set; }
}
