/*
 * Reads classes from the API: one by id, a teacher's classes, or all of them.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.ResultDtos;

namespace MercuryClient.Repos;

public class ClientClass(HttpClient http, State state) : ClientBase(http, state)
{
    public Task<ClassResult> GetClassAsync(string id) => GetJsonAsync<ClassResult>($"classes/{id}");

    /// <summary>
    /// The flag goes into the query as "True" or "False", so by default the call sends
    /// includeInactive=False.
    /// </summary>
    public Task<IEnumerable<ClassResult>> GetClassesByTeacherAsync(string teacherId, bool includeInactive = false) =>
        GetJsonAsync<IEnumerable<ClassResult>>($"classes/teacher/{teacherId}?includeInactive={includeInactive}");

    public Task<IEnumerable<ClassResult>> GetAllAsync() => GetJsonAsync<IEnumerable<ClassResult>>("classes");
}
