/*
 * Holds a teacher with its credentials and picture. Name joins Title, first name and last name
 * with spaces, so a null Title leaves a leading space.
 */
using AlrivelSchooling.Models;

namespace AlrivelSchooling.Dtos;

public class TeacherDto
{
    public string Id { get; set; }

    public string Password { get; set; }

    public string Title { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string Name => $"{Title} {FirstName} {LastName}";

    public bool IsAdmin { get; set; }

    public byte[] Data { get; set; }

    public string PicName { get; set; }

    /// <summary>
    /// Both casts copy every field across, Password included, and map null to null. The Data array
    /// is shared, not cloned.
    /// </summary>
    public static explicit operator TeacherDto(Teacher t) => t is null ? null : new()
    {
        Id = t.Id, Password = t.Password, Title = t.Title, FirstName = t.FirstName,
        LastName = t.LastName, IsAdmin = t.IsAdmin, Data = t.Data, PicName = t.PicName
    };

    public static explicit operator Teacher(TeacherDto t) => t is null ? null : new()
    {
        Id = t.Id, Password = t.Password, Title = t.Title, FirstName = t.FirstName,
        LastName = t.LastName, IsAdmin = t.IsAdmin, Data = t.Data, PicName = t.PicName
    };
}
