using AlrivelSchooling;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;

namespace MercuryClient.Data;

public class ClientAssignment(HttpClient http, State state) : ClientBase(http, state)
{
    /// <summary>Whether the class already has an assignment of this file name.</summary>
    public Task<bool> ExistsAsync(string name, string classId) =>
        GetJsonAsync<bool>($"assignments/exists/{classId}?name={Uri.EscapeDataString(name ?? "")}");

    public Task<OperationResult> UploadAsync(AssignmentPost post) => PostJsonAsync("assignments", post);
}
