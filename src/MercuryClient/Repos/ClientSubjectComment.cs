/*
 * Reads a class's exam entries and analysis and a single comment, and adds, bulk-saves, edits and
 * deletes subject comments.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;

namespace MercuryClient.Repos;

/// <summary>Subject teachers' comments on students' exams, with the results they comment on.</summary>
public class ClientSubjectComment(HttpClient http, State state) : ClientBase(http, state)
{
    public Task<IEnumerable<CommentEntry>> GetEntriesAsync(string classId, long examId) =>
        GetJsonAsync<IEnumerable<CommentEntry>>($"subject-comments/entries/{classId}/{examId}");

    /// <summary>
    /// Calls the exam-analysis endpoint rather than subject-comments, keyed by the same class and
    /// exam.
    /// </summary>
    public Task<IEnumerable<Analysis>> GetAnalysisAsync(string classId, long examId) =>
        GetJsonAsync<IEnumerable<Analysis>>($"exam-analysis/{classId}/{examId}");

    /// <summary>
    /// Returns the post shape directly, so the result can be changed and passed to EditAsync.
    /// </summary>
    public Task<SubjectExamCommentPost> GetCommentAsync(long id) => GetJsonAsync<SubjectExamCommentPost>($"subject-comments/{id}");

    /// <summary>
    /// A single comment picks this overload; a list of comments picks the bulk one.
    /// </summary>
    public Task<OperationResult> AddAsync(SubjectExamCommentPost comment) => PostJsonAsync("subject-comments", comment);

    /// <summary>Saves every comment at once: the added ones are updated, the others added.</summary>
    public Task<OperationResult> AddAsync(IEnumerable<SubjectExamCommentPost> comments) => PostJsonAsync("subject-comments/bulk", comments);

    public Task<OperationResult> EditAsync(SubjectExamCommentPost comment) => PutJsonAsync($"subject-comments/{comment.Id}", comment);

    public Task<OperationResult> DeleteAsync(long id) => DeleteAtAsync($"subject-comments/{id}");
}
