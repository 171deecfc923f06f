namespace AlrivelSchooling;

/// <summary>An assignment file uploaded for a class.</summary>
public class AssignmentPost
{
    public string ClassId { get; set; }

    public string Name { get; set; }

    public byte[] Data { get; set; }

    public DateTime DueDate { get; set; }

    public DateTime DateAdded { get; set; }
}
