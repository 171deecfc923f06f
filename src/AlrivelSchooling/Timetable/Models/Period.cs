using AlrivelSchooling.Models.Enums;

namespace AlrivelSchooling.Timetable.Models;

public class Period
{
    public int Id { get; set; }

    /// <summary>Only the time of day counts.</summary>
    public DateTime StartTime { get; set; }

    public TypeOfPeriod BreakType { get; set; }
}
