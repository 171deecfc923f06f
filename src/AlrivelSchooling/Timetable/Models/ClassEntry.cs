namespace AlrivelSchooling.Timetable.Models;

public class ClassEntry
{
}
