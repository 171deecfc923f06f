namespace AlrivelSchooling.Timetable.Models;

public class Period
{
}
