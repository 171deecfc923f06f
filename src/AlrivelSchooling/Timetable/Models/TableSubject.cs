/*
 * A timetable subject: an id and the description shown for it.
 */
namespace AlrivelSchooling.Timetable.Models;

public class TableSubject
{
    public string Id { get; set; }

    public string Description { get; set; }
}
