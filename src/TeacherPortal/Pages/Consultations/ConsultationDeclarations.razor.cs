/*
 * Lists consultation declarations for a chosen exam and class, and opens add and edit popups for
 * them. Picking an exam or a class only stores its id; in this code the list is fetched by
 * GetDeclarations after a popup closes. Each popup sets its flag, adds its key to
 * State.VisiblePops and polls until the key is gone, then the list reloads and the flag clears.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.ResultDtos;
using Microsoft.AspNetCore.Components;
using MercuryClient.Repos;

namespace TeacherPortal.Pages.Consultations
{
    public partial class ConsultationDeclarations
    {
        IEnumerable<Exam>? exams;
        IEnumerable<ClassResult>? classes;
        IEnumerable<ConsultationDeclarationResult>? declarations;
        string classId = string.Empty;
        long examId = 0;
        bool addVisible;
        long id = 0;
        bool editVisible;

        [Inject]
        State State { get; set; } = default!;
        [Inject]
        ClientExam xam { get; set; } = default!;
        [Inject]
        ClientClass klass { get; set; } = default!;
        [Inject]
        ClientConsultationDeclaration decl { get; set; } = default!;

        async Task GetDeclarations()
        {
            // Without both an exam and a class the current list is left as it is, unlike the
            // counts page, which clears it.
            if (examId > 0 && !string.IsNullOrEmpty(classId))
            {
                declarations = await decl.GetDeclarationsAsync(classId, examId);
                StateHasChanged();
            }
        }

        void GetExam(ChangeEventArgs e)
        {
            var v = e?.Value?.ToString();
            if (!string.IsNullOrEmpty(v))
            {
                // An empty choice keeps the previous exam; non-numeric text makes long.Parse
                // throw.
                examId = long.Parse(v);
            }
        }

        void GetClass(ChangeEventArgs e)
        {
            var v = e?.Value?.ToString();
            if (!string.IsNullOrEmpty(v))
            {
                classId = v;
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            classes = await klass.GetClassesByTeacherAsync(State.Id, false);
            exams = await xam.GetWipExamsAsync();
        }

        async void Add()
        {
            addVisible = true;
            StateHasChanged();

            State.VisiblePops.Add("Add Consultation Declaration");
            while (State.VisiblePops.Contains("Add Consultation Declaration"))
            {
                await Task.Delay(1);
            }
            await GetDeclarations();
            addVisible = false;
            StateHasChanged();
        }

        async void Edit(long id)
        {
            // The id is kept in a field so the edit popup can tell which declaration to edit; the
            // parameter shadows the field, hence this.
            this.id = id;
            editVisible = true;
            StateHasChanged();

            State.VisiblePops.Add("Edit Consultation Declaration");
            while (State.VisiblePops.Contains("Edit Consultation Declaration"))
            {
                await Task.Delay(1);
            }
            // The list is reloaded after the popup closes so the edited declaration shows its new
            // values.
            await GetDeclarations();
            editVisible = false;
            StateHasChanged();
        }
    }
}
