using AlrivelSchooling.Models;
using AlrivelSchooling.ResultDtos;
using AlrivelSchooling.Timetable.Models;

namespace AlrivelSchooling.Dtos;

/// <summary>The portal's scoped state: the logged-in teacher, the API address and what the pages cache.</summary>
public class State
{
    public Teacher Teacher { get; set; }

    public string Id => Teacher?.Id;

    public string Name => Teacher?.FormalName;

    public bool IsAdmin => Teacher?.IsAdmin ?? false;

    public bool IsUserLoggedIn => Teacher is not null;

    public byte[] Data => Teacher?.Data;

    public string PicName => Teacher?.PicName;

    public string BaseUrl { get; set; }

    public bool IsDev { get; set; }

    /// <summary>The address to return to after logging in.</summary>
    public string Url { get; set; }

    /// <summary>Titles of the pop-ups now open; a page waits until its pop-up's title is gone.</summary>
    public List<string> VisiblePops { get; } = new();

    public IEnumerable<DayEntry> TableEntries { get; set; }

    public IEnumerable<ConsultationResult> Consultations { get; set; }

    public IEnumerable<StudentDto> AbsentStudents { get; set; }

    public bool? IsRegisterMarked { get; set; }

    public double? Score { get; set; }
}
