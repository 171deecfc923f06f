/*
 * Reads an exam's comment checks, either per teacher for subjects or per form for class teacher
 * remarks.
 */
using AlrivelSchooling.Dtos;

namespace MercuryClient.Repos;

/// <summary>The checks of the comments entered for an exam.</summary>
public class ClientAdminComment(HttpClient http, State state) : ClientBase(http, state)
{
    /// <summary>
    /// Gives null on failure.
    /// </summary>
    public Task<IEnumerable<TeacherSubjectCheck>> GetSubjectComments(long examId, string teacherId) =>
        GetJsonAsync<IEnumerable<TeacherSubjectCheck>>($"checks/subject-comments/{examId}/{teacherId}");

    /// <summary>
    /// Falls back to an empty sequence on failure or no content, unlike GetSubjectComments.
    /// </summary>
    public async Task<IEnumerable<AdminCommentDto>> GetClassTeacherRemarks(long examId, string formId) =>
        await GetJsonAsync<IEnumerable<AdminCommentDto>>($"checks/class-teacher-remarks/{examId}/{formId}") ?? [];
}
