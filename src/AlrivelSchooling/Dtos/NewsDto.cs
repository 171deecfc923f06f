namespace AlrivelSchooling.Dtos;

/// <summary>A news bulletin in brief: no text or pictures, only its picture's name and its author.</summary>
public class NewsDto
{
    public long Id { get; set; }

    public string Headline { get; set; }

    public DateTime PostDate { get; set; }

    public string Name { get; set; }

    public TeacherDto Teacher { get; set; }
}
