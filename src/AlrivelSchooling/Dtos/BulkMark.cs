namespace AlrivelSchooling.Dtos;

/// <summary>A mark being entered among many; Mark stays null until one is typed.</summary>
public class BulkMark
{
    public long MarkId { get; set; }

    public string WorkId { get; set; }

    public string StudentId { get; set; }

    public int? Mark { get; set; }

    public string Comment { get; set; }
}
