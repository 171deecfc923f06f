using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models.Enums;

namespace AlrivelSchooling.ResultDtos;

/// <summary>A school attended or a post held by a teacher.</summary>
public class ProfileResult
{
    public TeacherDto Teacher { get; set; }

    public OccupationType Type { get; set; }

    /// <summary>The qualification or the position.</summary>
    public string Title { get; set; }

    public string Institution { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime? EndDate { get; set; }
}
