/*
 * Reads a class's meetings or one meeting, and adds, edits and deletes meetings; each write
 * returns the status outcome and the reply text.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

namespace MercuryClient.Repos;

public class ClientMeeting(HttpClient http, State state) : ClientBase(http, state)
{
    public Task<IEnumerable<MeetingResult>> GetClassMeetingsAsync(string classId) => GetJsonAsync<IEnumerable<MeetingResult>>($"meetings/class/{classId}");

    public Task<MeetingResult> GetMeetingAsync(long id) => GetJsonAsync<MeetingResult>($"meetings/{id}");

    public Task<OperationResult> AddAsync(MeetingPost meeting) => PostJsonAsync("meetings", meeting);

    /// <summary>
    /// The id in the path is taken from the post, so it must be the existing meeting's id.
    /// </summary>
    public Task<OperationResult> EditAsync(MeetingPost meeting) => PutJsonAsync($"meetings/{meeting.Id}", meeting);

    public Task<OperationResult> DeleteAsync(long id) => DeleteAtAsync($"meetings/{id}");
}
