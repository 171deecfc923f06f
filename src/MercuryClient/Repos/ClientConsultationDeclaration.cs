/*
 * Reads a class's declarations for an exam, or one declaration by id, and declares or edits them.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

namespace MercuryClient.Repos;

public class ClientConsultationDeclaration(HttpClient http, State state) : ClientBase(http, state)
{
    /// <summary>
    /// Gives null rather than an empty sequence when the call fails.
    /// </summary>
    public Task<IEnumerable<ConsultationDeclarationResult>> GetDeclarationsAsync(string classId, long examId) =>
        GetJsonAsync<IEnumerable<ConsultationDeclarationResult>>($"consultation-declarations/{classId}/{examId}");

    public Task<ConsultationDeclarationResult> GetDeclarationAsync(long id) =>
        GetJsonAsync<ConsultationDeclarationResult>($"consultation-declarations/{id}");

    public Task<OperationResult> DeclareAsync(ConsultationDeclarationPost post) => PostJsonAsync("consultation-declarations", post);

    /// <summary>
    /// Uses the same path as DeclareAsync, with PUT in place of POST; no id goes in the path, so
    /// only the body says which declaration to change.
    /// </summary>
    public Task<OperationResult> EditAsync(ConsultationDeclarationPost post) => PutJsonAsync("consultation-declarations", post);
}
