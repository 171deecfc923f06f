/*
 * Reads a teacher's profile entries; a failed call gives null.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.ResultDtos;

namespace MercuryClient.Repos;

public class ClientProfile(HttpClient http, State state) : ClientBase(http, state)
{
    public Task<IEnumerable<ProfileResult>> GetProfilesAsync(string teacherId) => GetJsonAsync<IEnumerable<ProfileResult>>($"profiles/{teacherId}");
}
