namespace AlrivelSchooling.Timetable.Models;

public class DayEntry
{
}
