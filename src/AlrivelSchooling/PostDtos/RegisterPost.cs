using AlrivelSchooling.Models.Enums;

namespace AlrivelSchooling.PostDtos;

/// <summary>A student's attendance on a school day.</summary>
public class RegisterPost
{
    public long DayId { get; set; }

    public string StudentId { get; set; }

    public State State { get; set; }
}
