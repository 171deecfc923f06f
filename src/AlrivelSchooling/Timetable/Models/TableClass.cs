/*
 * A timetable class: an id and its description text.
 */
namespace AlrivelSchooling.Timetable.Models;

public class TableClass
{
    public string Id { get; set; }

    public string Description { get; set; }
}
