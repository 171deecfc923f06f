/*
 * Code-behind for a Blazor component that edits one mark. Whenever parameters are set, it loads
 * the mark by ID, then that mark's work and the work's class. It then copies the mark's fields
 * into a MarkPost. Save sends that post to the mark client and records success or a failure
 * message for display.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MercuryClient.Repos;

namespace TeacherPortal.Pages.Works;
public partial class EditMark : ComponentBase
{
    [Inject]
    private State State { get; set; } = default!;

    [Inject]
    private ClientStudent student { get; set; } = default!;

    [Inject]
    private ClientWork work { get; set; } = default!;

    [Inject]
    private ClientClass subject { get; set; } = default!;

    [Inject]
    private ClientMark mark { get; set; } = default!;

    [Parameter]
    public long ID { get; set; }

    [Parameter]
    public bool Visible { get; set; }

    private MarkPost mk = new();
    private MarkResult markResult = default!;
    private WorkResult currentWork = new();
    /// <summary>
    /// Nested Form and Subject are created up front so they are non-null before the class is
    /// loaded.
    /// </summary>
    private ClassResult klass = new() { Form = new Form { Description = "" }, Subject = new Subject { Name = "" } };
    private string msg = string.Empty;
    private bool msgVisible = false;

    protected override async Task OnParametersSetAsync()
    {
        // This runs on every parameter change, so a new ID reloads everything.
        markResult = await mark.GetMarkAsync(ID);
        // Student is dereferenced below; without a loaded mark and student, mk keeps its previous
        // values.
        if (markResult != null && markResult.Student != null)
        {
            currentWork = await work.GetWorkAsync(markResult.WorkId);
            if (currentWork != null )
            {
                klass = await subject.GetClassAsync(currentWork.ClassId);
            }
            // Edits go into this separate copy, so markResult stays as loaded.
            mk = new MarkPost
            {
                Comment = markResult.Comment,
                Score = markResult.Score,
                Id = markResult.Id,
                StudentId = markResult.Student.Id,
                WorkId = markResult.Work.Id
            };
        }
        
    }

    private async void Save()
    {
        var result = await mark.EditAsync(mk);
        if (result.IsSuccess)
        {
            msgVisible = true;
        }
        else
        {
            msg = "Failed to edit the mark.";
        }

        // A re-render is requested after the awaited call so the new flag or message appears.
        StateHasChanged();
    }
}
