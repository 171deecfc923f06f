/*
 * Groups a teacher's allocations with the periods each takes.
 */
namespace AlrivelSchooling.Timetable.Models;

public class TeacherLoad
{
    public TableTeacher Teacher { get; set; }

    public IEnumerable<AllocationLoad> Loads { get; set; }
}
