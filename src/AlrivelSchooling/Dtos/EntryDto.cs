using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.Timetable.Models;

namespace AlrivelSchooling.Dtos;

/// <summary>One period of the timetable on one day.</summary>
public class EntryDto
{
    public DayofWeek Day { get; set; }

    public Period Period { get; set; }

    public Allocation Allocation { get; set; }
}
