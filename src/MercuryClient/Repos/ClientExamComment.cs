/*
 * Reads one remark by id, or a form's remarks for an exam, and adds, bulk-adds, edits and deletes
 * remarks. Each write returns the status outcome and the reply text.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

namespace MercuryClient.Repos;

/// <summary>Class teacher remarks on students' exams.</summary>
public class ClientExamComment(HttpClient http, State state) : ClientBase(http, state)
{
    public Task<ExamCommentResult> GetExamCommentAsync(long id) => GetJsonAsync<ExamCommentResult>($"class-teacher-remarks/{id}");

    public Task<IEnumerable<ExamCommentResult>> GetExamCommentsAsync(string formId, long examId) =>
        GetJsonAsync<IEnumerable<ExamCommentResult>>($"class-teacher-remarks/form/{formId}/exam/{examId}");

    public Task<OperationResult> AddAsync(ExamCommentPost comment) => PostJsonAsync("class-teacher-remarks", comment);

    /// <summary>
    /// Sends every comment as one JSON array in a single request.
    /// </summary>
    public Task<OperationResult> AddBulkAsync(IEnumerable<ExamCommentPost> comments) => PostJsonAsync("class-teacher-remarks/bulk", comments);

    /// <summary>
    /// The path id comes from the comment itself, so it must hold the stored remark's id before
    /// editing.
    /// </summary>
    public Task<OperationResult> EditAsync(ExamCommentPost comment) => PutJsonAsync($"class-teacher-remarks/{comment.Id}", comment);

    public Task<OperationResult> DeleteAsync(long id) => DeleteAtAsync($"class-teacher-remarks/{id}");
}
