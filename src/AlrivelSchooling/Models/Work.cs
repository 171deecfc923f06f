using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.PostDtos;

namespace AlrivelSchooling.Models;

/// <summary>A piece of marked work (exercise, test, exam...) of a class.</summary>
public class Work
{
    public string Id { get; set; }

    public string ClassId { get; set; }

    public DateTime Date { get; set; }

    public string Description { get; set; }

    public int PossibleMark { get; set; }

    public WorkType Type { get; set; }

    public ExamBoard Board { get; set; }

    /// <summary>The code the work is known by: its id.</summary>
    public string Code => Id;

    /// <summary>A new work's id: its class, its date, its type and the moment it was made, e.g. "F1-MAT-20260115-Test-093015123".</summary>
    public static string GenerateWorkId(WorkPost work) =>
        $"{work.ClassId}-{work.Date:yyyyMMdd}-{work.Type}-{DateTime.Now:HHmmssfff}";
}
