/*
 * Reads students' consultation counts under a declaration, and adds them singly or in bulk.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

namespace MercuryClient.Repos;

public class ClientConsultationCount(HttpClient http, State state) : ClientBase(http, state)
{
    /// <summary>The counts entered under a declaration.</summary>
    public Task<IEnumerable<ConsultationCountResult>> GetAllAsync(long declarationId) =>
        GetJsonAsync<IEnumerable<ConsultationCountResult>>($"consultation-counts/{declarationId}");

    public Task<OperationResult> AddAsync(ConsultationCountPost post) => PostJsonAsync("consultation-counts", post);

    /// <summary>
    /// The whole sequence goes as one JSON array in a single request, enumerated when the body is
    /// serialised, so one OperationResult covers every count.
    /// </summary>
    public Task<OperationResult> AddBulkAsync(IEnumerable<ConsultationCountPost> posts) => PostJsonAsync("consultation-counts/bulk", posts);
}
