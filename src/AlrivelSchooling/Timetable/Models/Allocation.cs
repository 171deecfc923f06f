namespace AlrivelSchooling.Timetable.Models;

public class Allocation
{
}
