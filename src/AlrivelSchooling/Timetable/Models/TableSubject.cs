namespace AlrivelSchooling.Timetable.Models;

public class TableSubject
{
}
