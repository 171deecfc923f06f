/*
 * A timetable teacher: an id and the name shown for it.
 */
namespace AlrivelSchooling.Timetable.Models;

public class TableTeacher
{
    public string Id { get; set; }

    public string Name { get; set; }
}
