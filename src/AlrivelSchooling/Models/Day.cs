namespace AlrivelSchooling.Models;

/// <summary>A school day, on which registers are marked.</summary>
public class Day
{
    public long Id { get; set; }

    public DateTime RegDate { get; set; }
}
