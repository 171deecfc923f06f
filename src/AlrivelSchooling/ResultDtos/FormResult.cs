/*
 * A form as read back, and a way to turn it into a Form.
 */
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;

namespace AlrivelSchooling.ResultDtos;

public class FormResult
{
    public string Id { get; set; }

    public string Name { get; set; }

    public FormLevel Level { get; set; }

    public bool IsActive { get; set; }

    /// <summary>
    /// Builds a Form from the four fields here; null gives null, so a missing form stays missing.
    /// </summary>
    public static explicit operator Form(FormResult f) => f is null ? null : new()
    {
        Id = f.Id, Name = f.Name, Level = f.Level, IsActive = f.IsActive
    };
}
