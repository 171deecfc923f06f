/*
 * Holds a class meeting as sent when adding or editing one; MeetingResult carries the same fields
 * plus a derived end and timing flags.
 */
using AlrivelSchooling.Models.Enums;

namespace AlrivelSchooling.PostDtos;

/// <summary>An online meeting of a class.</summary>
public class MeetingPost
{
    public long Id { get; set; }

    public string ClassId { get; set; }

    public string Topic { get; set; }

    public TypeOfMeeting Type { get; set; }

    public DateTime StartTime { get; set; }

    /// <summary>In minutes.</summary>
    public int Duration { get; set; }

    public string Link { get; set; }

    public string SecretCode { get; set; }
}
