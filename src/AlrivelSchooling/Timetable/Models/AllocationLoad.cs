namespace AlrivelSchooling.Timetable.Models;

/// <summary>The periods a week of one allocation.</summary>
public class AllocationLoad
{
    public Allocation Allocation { get; set; }

    public int Periods { get; set; }
}
