namespace AlrivelSchooling.Models;

/// <summary>A news bulletin with its picture (Name, Data) and gallery.</summary>
public class Newsletter
{
    public long Id { get; set; }

    public string Headline { get; set; }

    /// <summary>The bulletin's body, as HTML.</summary>
    public string Text { get; set; }

    public DateTime PostDate { get; set; }

    public string TeacherId { get; set; }

    public string Name { get; set; }

    public byte[] Data { get; set; }

    public List<Picture> Images { get; set; }
}
