/*
 * Lets a teacher pick one of their classes and an exam, see that class's students and its
 * consultation declarations for the exam, then submit a consultation count. OnParametersSetAsync
 * loads the class and exam choices; GetStudents and GetExam each record one selection in classId
 * or examId, and declarations are fetched only once both are set, so either can be chosen first.
 * Add sends post and reports through visible or msg.
 */
using AlrivelComponents.Components;
using Microsoft.AspNetCore.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;
using MercuryClient.Repos;

namespace TeacherPortal.Pages.Consultations;
public partial class AddConsultationCount
{
    [Parameter]
    public bool Visible { get; set; }
    private bool busy;
    [Inject]
    private State State { get; set; } = default!;
    [Inject]
    private ClientConsultationDeclaration decl { get; set; } = default!;
    [Inject]
    private ClientConsultationCount count { get; set; } = default!;
    [Inject]
    private ClientExam xam { get; set; } = default!;
    [Inject]
    private ClientStudent std { get; set; } = default!;
    [Inject]
    private ClientClass klass { get; set; } = default!;
    IEnumerable<ClassResult>? classes = null;
    IEnumerable<StudentDto>? students = null;
    IEnumerable<Exam>? exams = null;
    ConsultationCountPost post = new();
    readonly Student learner = new();
    string msg = string.Empty;
    string classId = string.Empty;
    bool visible = false;
    IEnumerable<ConsultationDeclarationResult>? declarations = null;
    long examId = default;
    /// <summary>
    /// Runs on every parameter set, so both lists are fetched again whenever the parent passes
    /// parameters; State.Id selects whose classes are listed.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        classes = await klass.GetClassesByTeacherAsync(State.Id, false);
        exams = await xam.GetWipExamsAsync();
    }
    async void GetStudents(ChangeEventArgs e)
    {
        // A null event or value leaves classId null, which the empty check below treats as no
        // selection, so nothing is fetched.
        classId = e?.Value?.ToString();
        if (!string.IsNullOrEmpty(classId))
        {
            // busy is set and rendered before the await so the page can reflect loading while
            // students arrive.
            busy = true;
            StateHasChanged();
            students = await std.GetStudentsByClassAsync(classId);
            busy = false;

            // examId stays 0 until GetExam parses one, so declarations wait for both selections.
            if (examId > 0)
            {
                declarations = await decl.GetDeclarationsAsync(classId, examId);
            }
        }
        StateHasChanged();
    }
    async Task GetExam(ChangeEventArgs e)
    {
        if (e is not null && e.Value is not null)
        {
          var id = e?.Value?.ToString();
          // A non-numeric value keeps the previous examId, so declarations for the last valid exam
          // are fetched again.
          if (id is not null && long.TryParse(id, out var parsed))
          {
              examId = parsed;
          }  
        }
        if (examId > 0 && !string.IsNullOrEmpty(classId))
        {
            declarations = await decl.GetDeclarationsAsync(classId, examId);
        }
       
        StateHasChanged();
    }
    async void Add()
    {
        // On success visible is set; otherwise the service's message is kept in msg for display.
        var op = await count.AddAsync(post);
        if (op.IsSuccess)
        {
            visible = true;
        }
        else
        {
            msg = op.Message;
        }
        StateHasChanged();
    }
}
