/*
 * Groups timetable entries under one day of the week.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models.Enums;

namespace AlrivelSchooling.Timetable.Models;

public class DayEntry
{
    public DayofWeek Day { get; set; }

    public IEnumerable<EntryDto> Entries { get; set; }
}
