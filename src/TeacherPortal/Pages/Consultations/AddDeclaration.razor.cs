/*
 * Lets a teacher submit a consultation declaration for one of their classes and an exam. Class and
 * exam choices are loaded on each parameter set, and Add sends post, setting visible on success or
 * storing the failure message in msg.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.PostDtos;
using Microsoft.AspNetCore.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.ResultDtos;
using AlrivelSchooling.Models;
using MercuryClient.Repos;

namespace TeacherPortal.Pages.Consultations;
public partial class AddDeclaration
{
    [Parameter]
    public bool Visible { get; set; }
    [Inject]
    private State State { get; set; } = default!;
    [Inject]
    private ClientConsultationDeclaration decl { get; set; } = default!;
    [Inject]
    private ClientExam xam { get; set;} = default!;
    [Inject]
    private ClientClass klass { get; set; } = default!;
    IEnumerable<ClassResult>? classes = null;
    IEnumerable<Exam>? exams = null;
    ConsultationDeclarationPost post = new();
    string msg = String.Empty;
    bool visible = false;
    protected override async Task OnParametersSetAsync()
    {
        classes  = await klass.GetClassesByTeacherAsync(State.Id, false);
        exams       = await xam.GetWipExamsAsync();
    }
   
    /// <summary>
    /// StateHasChanged is called after the await so the outcome of the declaration shows without
    /// waiting for another event.
    /// </summary>
    async void Add()
    {
        var op = await decl.DeclareAsync(post);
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
