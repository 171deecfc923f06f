namespace AlrivelSchooling.Timesheet.Models;

/// <summary>A teacher's clock-in and clock-out of one day.</summary>
public class TimeRegister
{
    public long Id { get; set; }

    public string TeacherId { get; set; }

    public DateTime ClockIn { get; set; }

    public DateTime? ClockOut { get; set; }
}
