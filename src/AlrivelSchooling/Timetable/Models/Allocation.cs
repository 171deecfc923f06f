namespace AlrivelSchooling.Timetable.Models;

/// <summary>A subject of a timetable class given to a teacher.</summary>
public class Allocation
{
    public string ClassId { get; set; }

    public string SubjectId { get; set; }

    public string TeacherId { get; set; }

    public string Abbreviation { get; set; }
}
