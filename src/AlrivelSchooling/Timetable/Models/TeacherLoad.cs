namespace AlrivelSchooling.Timetable.Models;

public class TeacherLoad
{
}
