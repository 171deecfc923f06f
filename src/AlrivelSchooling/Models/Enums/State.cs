namespace AlrivelSchooling.Models.Enums;

/// <summary>A student's attendance on a school day.</summary>
public enum State
{
    Present,
    Absent,
    Late,
    Excused
}
