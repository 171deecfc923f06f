using AlrivelSchooling.Models;

namespace AlrivelSchooling.Dtos;

/// <summary>A student, the work and the mark being entered for them.</summary>
public class LocalBulkMark
{
    public StudentDto Student { get; set; }

    public Work Work { get; set; }

    public BulkMark BulkMark { get; set; }
}
