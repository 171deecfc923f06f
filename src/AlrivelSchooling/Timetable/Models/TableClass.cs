namespace AlrivelSchooling.Timetable.Models;

public class TableClass
{
}
