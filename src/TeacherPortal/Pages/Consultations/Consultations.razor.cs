using AlrivelSchooling.Dtos;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MercuryClient.Repos;

namespace TeacherPortal.Pages.Consultations;

public partial class Consultations
{
    private ConsultationResult consultation = new();
    private IEnumerable<StudentDto>? students;
    private bool visible;
    private IEnumerable<ConsultationResult>? consultations;
    private string studentId = string.Empty;
    private string classId = string.Empty;
    private bool busy;
    private string msg = string.Empty;
    private IEnumerable<ConsultationResult>? entries;
    private IEnumerable<ClassResult>? classes;
    private int unreadCount;

    [Parameter]
    public string? StudentId { get; set; }

    [Parameter]
    public string? ClassId { get; set; }

    [Inject]
    private State State { get; set; } = default!;

    [Inject]
    private ClientClass klass { get; set; } = default!;

    [Inject]
    private ClientStudent student { get; set; } = default!;

    [Inject]
    private ClientConsultation conso { get; set; } = default!;

    private async void StudentChanged(ChangeEventArgs e)
    {
        // An empty selection keeps the previous student and conversation.
        if (e.Value is not null &&
            !string.IsNullOrEmpty(e.Value.ToString()))
        {
            studentId = e.Value.ToString()!;
            await GetConversation();
        }

        StateHasChanged();
    }

    private async void Read(ConsultationResult consultation)
    {
        // The consultation is marked read on the server before the answer popup opens.
        this.consultation = consultation;
        await conso.ReadAsync(consultation.Id);
        await OpenPost(consultation);
    }

    private async void ClassChanged(ChangeEventArgs e)
    {
        busy = true;
        StateHasChanged();
        classId = e?.Value?.ToString();
        // Clearing the class leaves the previously loaded students in place.
        if (!string.IsNullOrEmpty(classId))
        {
            students = await student.GetStudentsByClassAsync(classId);
        }

        busy = false;
        StateHasChanged();
    }

    private async Task GetConversation()
    {
        if (!string.IsNullOrEmpty(classId) &&
            !string.IsNullOrEmpty(studentId))
        {
            consultations = await conso.GetConversationAsync(State.Id, studentId, classId);
        }

        StateHasChanged();
    }

    private async void Post()
    {
        // Rebuilds the open consultation as a post with Id kept, IsRead set and AnswerTime stamped
        // in UTC.
        var post = new ConsultationPost
        {
            Answer = consultation.Answer,
            AnswerTime = DateTime.UtcNow,
            IsRead = true,
            ClassId = consultation.ClassId,
            PostTime = consultation.PostTime,
            Question = consultation.Question,
            StudentId = consultation.StudentId,
            TeacherId = consultation.TeacherId,
            Id = consultation.Id
        };

        if ((await conso.AnswerAsync(post)).IsSuccess)
        {
            // Only a successful answer clears the form and reloads both lists; on failure the
            // typed answer stays for another try.
            consultation = new ConsultationResult();
            visible = false;
            await GetConversation();
            await GetEntries();
        }
        else
        {
            msg = "An error occurred trying to post the answer.";
        }

        StateHasChanged();
    }

    private async Task GetEntries()
    {
        entries = await conso.GetConsultationsByTeacherAsync(State.Id);
        if (entries != null &&
            entries.Any())
        {
            // Counts every entry returned for this teacher.
            unreadCount = entries.Count();
        }
        else
        {
            unreadCount = 0;
        }

        StateHasChanged();
    }

    protected override async Task OnParametersSetAsync()
    {
        classes = await klass.GetClassesByTeacherAsync(State.Id, false);
        classId = ClassId;
        studentId = StudentId;
        // The conversation loads only when both route parameters are present, but entries always
        // load.
        if (!string.IsNullOrEmpty(classId) &&
            !string.IsNullOrEmpty(studentId))
        {
            await GetConversation();
        }

        await GetEntries();
    }

    private async Task OpenPost(ConsultationResult consultation)
    {
        msg = string.Empty;
        this.consultation = consultation;
        visible = true;
        StateHasChanged();
        State.VisiblePops.Add("Answer");
        // Waits until something else removes the "Answer" key from State.VisiblePops, checking
        // every millisecond, then reloads entries and hides the form.
        while (State.VisiblePops.Contains("Answer"))
        {
            await Task.Delay(1);
        }

        await GetEntries();
        visible = false;
        StateHasChanged();
    }
}
