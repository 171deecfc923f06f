namespace AlrivelSchooling.Models;

/// <summary>A subject taught in a form by a teacher.</summary>
public class Class
{
    public string Id { get; set; }

    public string Name { get; set; }

    public string FormId { get; set; }

    public Form Form { get; set; }

    public string SubjectId { get; set; }

    public Subject Subject { get; set; }

    public string TeacherId { get; set; }

    public bool IsActive { get; set; }
}
