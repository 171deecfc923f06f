/*
 * A form of students, with a level, an active flag and, through TeacherId, its class teacher.
 */
using AlrivelSchooling.Models.Enums;

namespace AlrivelSchooling.Models;

public class Form
{
    public string Id { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public FormLevel Level { get; set; }

    /// <summary>The class teacher.</summary>
    public string TeacherId { get; set; }

    public bool IsActive { get; set; }
}
