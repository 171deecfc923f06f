/*
 * Lets a teacher choose one of their classes and a work-in-progress exam, then list, add, edit,
 * delete or bulk-save each student's subject comment for that pair. ClassChange and ExamChange
 * update the selection and reload through GetEntries, which fetches only once both values are set.
 * Add and Edit open a popup by putting its name into the shared State.VisiblePops. They wait until
 * that name is gone, then reload the entries.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;

namespace TeacherPortal.Pages.Exams.Comments;

public partial class SubjectComments
{
    [Inject]
    private State State { get; set; }

    [Inject]
    private ClientSubjectComment com { get; set; }

    [Inject]
    private ClientClass subj { get; set; }

    [Inject]
    private ClientExam exam { get; set; }

    private string suggested = string.Empty;

    private bool busy;

    private IEnumerable<ClassResult> classes;

    private IEnumerable<Exam> exams;

    private long examId;

    private string classId;

    private bool addVisible;

    private bool editVisible;

    private string studentId;

    private long commentId;

    private IEnumerable<CommentEntry> entries;

    protected override async Task OnParametersSetAsync()
    {
        classes = await subj.GetClassesByTeacherAsync(State.Id, false);
        exams = await exam.GetWipExamsAsync();
    }

    private async Task GetEntries()
    {
        if (examId > 0 && !string.IsNullOrEmpty(classId))
        {
            busy = true;

            StateHasChanged();

            entries = await com.GetEntriesAsync(classId, examId);

            // The entries are sorted only when the service returned a list; a null result leaves
            // entries null.
            if (entries != null)
            {
                entries = entries.OrderBy(x => x.Student.FullName);
            }
                
            busy = false;

            StateHasChanged();
        }
    }

    private async void ClassChange(ChangeEventArgs e)
    {
        // A cleared selection leaves classId null or empty, so the following GetEntries call skips
        // the fetch and keeps the old list.
        classId = e?.Value?.ToString();
        await GetEntries();
    }

    private async void ExamChange(ChangeEventArgs e)
    {
        // An empty selection keeps the previous exam id and skips the reload.
        if (e.Value != null && !string.IsNullOrEmpty(e.Value.ToString()))
        {
            examId = Convert.ToInt64(e.Value);

            await GetEntries();
        }
    }

    private async void Add(CommentEntry entry)
    {
        studentId = entry.Student.Id;
        addVisible = true;
        // Prefills the popup with the entry's current comment text.
        suggested = entry.Entry.Comment;

        StateHasChanged();

        State.VisiblePops.Add("Add Subject Comment");

        // Polls every millisecond until the name is no longer in State.VisiblePops, which is how
        // this method learns the popup has closed.
        while (State.VisiblePops.Contains("Add Subject Comment"))
        {
            await Task.Delay(1);
        }

        await GetEntries();

        addVisible = false;

        StateHasChanged();
    }

    private async void Edit(long id)
    {
        commentId = id;
        editVisible = true;

        StateHasChanged();

        // Same wait-on-name handshake as Add, under its own popup name.
        State.VisiblePops.Add("Edit Subject Comment");

        while (State.VisiblePops.Contains("Edit Subject Comment"))
        {
            await Task.Delay(1);
        }

        await GetEntries();

        editVisible = false;

        StateHasChanged();
    }

    private async void Delete(long id)
    {
        var res = await com.DeleteAsync(id);

        // On failure the list is left as it was.
        if (res.IsSuccess)
        {
            await GetEntries();
        }
    }

    private async void Save()
    {
        busy = true;
        
        StateHasChanged();

        // Every loaded entry, edited or not, is posted in one batch under the current exam and
        // class. With no entries, an empty list is still sent.
        List<SubjectExamCommentPost> comments = [];

        if (entries != null && entries.Any())
        {

            foreach (var e in entries)
            {
                comments.Add(new SubjectExamCommentPost
                {
                    Comment = e.Entry.Comment,
                    ExamId = examId,
                    Id = e.Id,
                    StudentId = e.Student.Id,
                    ClassId = classId
                });
            }
        }

        var resp = await com.AddAsync(comments);

        if (resp.IsSuccess)
        {
            await GetEntries();
        }

        busy = false;
        
        StateHasChanged();
    }
}
