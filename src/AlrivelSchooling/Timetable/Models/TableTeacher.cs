namespace AlrivelSchooling.Timetable.Models;

public class TableTeacher
{
}
