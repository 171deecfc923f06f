/*
 * Reads a teacher's forms or every form. A teacher's forms come from one endpoint, read either as
 * Form or as FormResult, and FormResult converts explicitly back to Form.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.ResultDtos;

namespace MercuryClient.Repos;

public class ClientForm(HttpClient http, State state) : ClientBase(http, state)
{
    /// <summary>The forms the teacher teaches in or is class teacher of.</summary>
    public Task<IEnumerable<Form>> GetLocalFormsAsync(string teacherId) => GetJsonAsync<IEnumerable<Form>>($"forms/teacher/{teacherId}");

    /// <inheritdoc cref="GetLocalFormsAsync"/>
    public Task<IEnumerable<FormResult>> GetFormsAsync(string teacherId) => GetJsonAsync<IEnumerable<FormResult>>($"forms/teacher/{teacherId}");

    /// <summary>
    /// Gives null if the call fails or returns no content.
    /// </summary>
    public Task<IEnumerable<FormResult>> GetAllAsync() => GetJsonAsync<IEnumerable<FormResult>>("forms");
}
