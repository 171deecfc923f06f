/*
 * Reads marks by id, by work, or by student within a class, and reads statistics and forecasts. It
 * also adds, bulk-adds, edits and deletes marks. Reads give null on failure. A MarkResult read
 * here converts explicitly to the MarkPost that EditAsync takes.
 */
using AlrivelSchooling;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

namespace MercuryClient.Repos;

public class ClientMark(HttpClient http, State state) : ClientBase(http, state)
{
    public Task<MarkResult> GetMarkAsync(long id) => GetJsonAsync<MarkResult>($"marks/{id}");

    public Task<IEnumerable<MarkResult>> GetMarksAsync(string workId) =>
        GetJsonAsync<IEnumerable<MarkResult>>($"marks/work/{workId}");

    /// <summary>
    /// Passing two strings picks this per-student read within a class over the by-work overload.
    /// </summary>
    public Task<IEnumerable<MarkResult>> GetMarksAsync(string classId, string studentId) =>
        GetJsonAsync<IEnumerable<MarkResult>>($"marks/class/{classId}/student/{studentId}");

    /// <summary>The class's students who have no mark for the work yet, each with an empty mark to fill.</summary>
    public Task<List<LocalBulkMark>> GetStudentsWithoutMarksAsync(string workId) =>
        GetJsonAsync<List<LocalBulkMark>>($"marks/students-without-marks/{workId}");

    /// <summary>Each student's forecast grade in the class.</summary>
    public Task<IEnumerable<ForecastGrade>> GetProjectionsAsync(string classId) =>
        GetJsonAsync<IEnumerable<ForecastGrade>>($"marks/projections/{classId}");

    /// <summary>
    /// Posts the request and reads a Statistic back; gives null on failure or 204, and the post
    /// must not be null.
    /// </summary>
    public Task<Statistic> GetStatistic(StatisticPost post) => PostForJsonAsync<Statistic>("marks/statistic", post);

    public Task<OperationResult> AddAsync(MarkPost mark) => PostJsonAsync("marks", mark);

    public Task<OperationResult> AddBulkAsync(WorkMarks marks) => PostJsonAsync("marks/bulk", marks);

    /// <summary>
    /// The path uses mark.Id, which must match the stored mark.
    /// </summary>
    public Task<OperationResult> EditAsync(MarkPost mark) => PutJsonAsync($"marks/{mark.Id}", mark);

    public Task<OperationResult> DeleteAsync(long id) => DeleteAtAsync($"marks/{id}");
}
