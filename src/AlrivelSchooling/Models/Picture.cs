namespace AlrivelSchooling.Models;

/// <summary>An image file, as a news bulletin's gallery holds it.</summary>
public class Picture
{
    public string Name { get; set; }

    public byte[] Data { get; set; }
}
