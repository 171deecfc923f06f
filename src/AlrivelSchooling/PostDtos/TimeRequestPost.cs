namespace AlrivelSchooling.PostDtos;

/// <summary>A request to change the clock-in or clock-out time of a register.</summary>
public class TimeRequestPost
{
    public long RegisterId { get; set; }

    public DateTime Time { get; set; }
}
