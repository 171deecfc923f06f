/*
 * Holds timetable entries, each one a day, a period and an allocation.
 */
using AlrivelSchooling.Dtos;

namespace AlrivelSchooling.Timetable.Models;

public class ClassEntry
{
    public IEnumerable<EntryDto> Entries { get; set; }
}
