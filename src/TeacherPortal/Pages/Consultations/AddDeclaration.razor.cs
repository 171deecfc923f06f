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
    private ClientConsultationDeclaration bNote { get; set; } = default!;
    [Inject]
    private ClientExam xam { get; set;} = default!;
    [Inject]
    private ClientClass form { get; set; } = default!;
    IEnumerable<ClassResult>? classForms = null;
    IEnumerable<Exam>? exams = null;
    ConsultationDeclarationPost note = new();
    string msg = String.Empty;
    bool visible = false;
    protected override async Task OnParametersSetAsync()
    {
        classForms  = await form.GetClassesByTeacherAsync(State.Id, false);
        exams       = await xam.GetWipExamsAsync();
    }
   
    async void Add()
    {
        var not = await bNote.DeclareAsync(note);
        if (not.IsSuccess)
        {
            visible = true;
        }
        else
        {
            msg = not.Message;
        }
        StateHasChanged();
    }
}
