namespace AlrivelSchooling.Timetable.Models;

public class TableOrganisation
{
    /// <summary>Minutes a period lasts.</summary>
    public int PeriodLength { get; set; }
}
