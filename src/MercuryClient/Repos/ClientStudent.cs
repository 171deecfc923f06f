/*
 * Reads students from the API: by class, by form, one by id, or a form's lean list.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.PostDtos;

namespace MercuryClient.Repos;

public class ClientStudent(HttpClient http, State state) : ClientBase(http, state)
{
    /// <summary>
    /// Each list gives null when the call fails or returns no content.
    /// </summary>
    public Task<IEnumerable<StudentDto>> GetStudentsByClassAsync(string classId) =>
        GetJsonAsync<IEnumerable<StudentDto>>($"students/class/{classId}");

    public Task<IEnumerable<StudentDto>> GetStudentsByFormAsync(string formId) =>
        GetJsonAsync<IEnumerable<StudentDto>>($"students/form/{formId}");

    /// <summary>The students of a form, with just their ids and names.</summary>
    public Task<IEnumerable<StudentPost>> GetLeanStudentsAsync(string formId) =>
        GetJsonAsync<IEnumerable<StudentPost>>($"students/form/{formId}/lean");

    /// <summary>
    /// Null when the call gets an error status or no content.
    /// </summary>
    public Task<StudentDto> GetStudentDtoAsync(string id) => GetJsonAsync<StudentDto>($"students/{id}");
}
