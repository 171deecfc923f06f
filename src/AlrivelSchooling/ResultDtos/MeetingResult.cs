/*
 * A meeting as read back; its end and both timing flags are worked out from the local clock on
 * each read.
 */
using AlrivelSchooling.Models.Enums;

namespace AlrivelSchooling.ResultDtos;

public class MeetingResult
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

    public DateTime EndTime => StartTime.AddMinutes(Duration);

    /// <summary>
    /// With a 10:00 start and 45 minutes, this is true from 10:00 until just before 10:45; after
    /// that, this and IsDue are both false.
    /// </summary>
    public bool IsCurrent => StartTime <= DateTime.Now && DateTime.Now < EndTime;

    public bool IsDue => DateTime.Now < StartTime;
}
