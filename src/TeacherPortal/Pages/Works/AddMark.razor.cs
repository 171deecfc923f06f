/*
 * Loads a work by Id, then its class and the students of that class's form, can preselect a
 * student, and posts a mark for that work. Add reports success through msgVisible and failure
 * through msg.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;

namespace TeacherPortal.Pages.Works;

public partial class AddMark
{
    [Parameter] public bool Visible { get; set; }
    [Parameter] public string? Id { get; set; }
    [Parameter] public string? StudentId { get; set; }

    [Inject] private ClientWork work { get; set; } = default!;
    [Inject] private ClientStudent student { get; set; } = default!;
    [Inject] private ClientClass subject { get; set; } = default!;
    [Inject] private ClientMark mark { get; set; } = default!;
    
    private string msg = string.Empty;
    private bool msgVisible;

    private IEnumerable<StudentPost>? students;
    private StudentPost? learner;
    private MarkPost mk = new();
    private WorkResult? Work;
    /// <summary>
    /// Starts with empty nested Form and Subject so they are non-null before loading assigns klass.
    /// </summary>
    private ClassResult klass = new () {Form = new Form(){Description = ""}, 
        Subject = new Subject(){Name = ""}};
    protected override async Task OnInitializedAsync()
    {
        Work = await work.GetWorkAsync(Id!);
        if (Work is not null)
        {
            klass = await subject.GetClassAsync(Work.ClassId);
            if (klass is not null)
            {
                students = await student.GetLeanStudentsAsync(klass.FormId);
            }

            // A StudentId parameter fixes the mark's student; learner stays null if students did
            // not load or none matches.
            if (!string.IsNullOrEmpty(StudentId))
            {
                mk.StudentId = StudentId;
                learner = students?.FirstOrDefault(x => x.Id == StudentId);
            }
        }
    }

    async void Add()
    {
        // Clears any earlier error before the new attempt.
        msg = string.Empty;
        mk.WorkId = Id!;
        var e = await mark.AddAsync(mk);
        if (e.IsSuccess)
        {
            msgVisible = true; 
            // After success the mark is replaced by a new object holding the same values.
            mk = new MarkPost
            {
                Comment = mk.Comment,
                Score = mk.Score,
                StudentId = mk.StudentId,
                WorkId = mk.WorkId,
            };
        }
        else
        {
            msg = e.Message;
        }
            
        // Re-renders once the awaited result has been applied.
        StateHasChanged();
    }

}
