/*
 * Reads, adds, edits and deletes works through ClientBase helpers. Reads go by work id, by class,
 * or by class between two dates, and the dated overload formats both dates as yyyy-MM-dd in the
 * query string.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

namespace MercuryClient.Repos;

public class ClientWork(HttpClient http, State state) : ClientBase(http, state)
{
    public Task<WorkResult> GetWorkAsync(string id) => GetJsonAsync<WorkResult>($"works/{id}");

    public Task<IEnumerable<Work>> GetWorkByClassAsync(string classId) =>
        GetJsonAsync<IEnumerable<Work>>($"works/class/{classId}");

    /// <summary>The class's works between two dates, with their marks: a mark schedule.</summary>
    public Task<IEnumerable<ScheduleWork>> GetWorkByClassAsync(string classId, DateTime from, DateTime to) =>
        GetJsonAsync<IEnumerable<ScheduleWork>>($"works/schedule/{classId}?from={from:yyyy-MM-dd}&to={to:yyyy-MM-dd}");

    public Task<OperationResult> AddAsync(WorkPost work) => PostJsonAsync("works", work);

    /// <summary>
    /// The route takes its id from the posted work itself, so work.Id must be set before an edit is
    /// sent.
    /// </summary>
    public Task<OperationResult> EditAsync(WorkPost work) => PutJsonAsync($"works/{work.Id}", work);

    public Task<OperationResult> DeleteAsync(string id) => DeleteAtAsync($"works/{id}");
}
