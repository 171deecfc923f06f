/*
 * Reads behaviour notes by id, by form and exam, or by student and exam, and adds, bulk-adds,
 * edits and deletes them.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

namespace MercuryClient.Repos;

/// <summary>Behaviour notes of students in an exam period.</summary>
public class ClientNote(HttpClient http, State state) : ClientBase(http, state)
{
    public Task<BehaviourNoteResult> GetBehaviourNoteAsync(long id) => GetJsonAsync<BehaviourNoteResult>($"behaviour-notes/{id}");

    /// <summary>
    /// Both list reads give null on failure, not an empty sequence.
    /// </summary>
    public Task<IEnumerable<BehaviourNoteResult>> GetBehaviourNotesAsync(string formId, long examId) =>
        GetJsonAsync<IEnumerable<BehaviourNoteResult>>($"behaviour-notes/form/{formId}/exam/{examId}");

    public Task<IEnumerable<BehaviourNoteResult>> GetStudentNotesAsync(string studentId, long examId) =>
        GetJsonAsync<IEnumerable<BehaviourNoteResult>>($"behaviour-notes/student/{studentId}/exam/{examId}");

    public Task<OperationResult> AddAsync(BehaviourNotePost note) => PostJsonAsync("behaviour-notes", note);

    /// <summary>
    /// A single request carries every note as one JSON array.
    /// </summary>
    public Task<OperationResult> AddBulkAsync(IEnumerable<BehaviourNotePost> notes) => PostJsonAsync("behaviour-notes/bulk", notes);

    /// <summary>
    /// Takes the path id from the note, so the note must hold the stored id.
    /// </summary>
    public Task<OperationResult> EditAsync(BehaviourNotePost note) => PutJsonAsync($"behaviour-notes/{note.Id}", note);

    public Task<OperationResult> DeleteAsync(long id) => DeleteAtAsync($"behaviour-notes/{id}");
}
