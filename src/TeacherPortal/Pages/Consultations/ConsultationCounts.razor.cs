/*
 * Lets a teacher pick an exam and a class, then a consultation declaration for that pair, and
 * lists the students' consultation counts under it. Changing the exam or class clears the chosen
 * declaration and reloads declarations once both are set. Here GetCounts runs after the add popup
 * closes. The popup follows the State.VisiblePops pattern: its key stays in the collection while
 * it is open, and the page polls until the key is gone.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.ResultDtos;
using Microsoft.AspNetCore.Components;
using MercuryClient.Repos;

namespace TeacherPortal.Pages.Consultations
{
    public partial class ConsultationCounts
    {
        IEnumerable<Exam>? exams;
        IEnumerable<ClassResult>? classes;
        IEnumerable<ConsultationDeclarationResult>? declarations;
        IEnumerable<ConsultationCountResult>? counts;
        string classId = string.Empty;
        long examId = 0;
        long declarationId = 0;
        bool addVisible;

        [Inject]
        State State { get; set; } = default!;
        [Inject]
        ClientExam xam { get; set; } = default!;
        [Inject]
        ClientClass klass { get; set; } = default!;
        [Inject]
        ClientConsultationDeclaration decl { get; set; } = default!;
        [Inject]
        ClientConsultationCount count { get; set; } = default!;

        async Task GetCounts()
        {
            if (declarationId > 0)
            {
                counts = await count.GetAllAsync(declarationId);
                // Sorted by student name for display; a null result stays null.
                counts = counts?.OrderBy(x => x.Student.FullName);
                StateHasChanged();
            }
        }

        async Task GetDeclarations()
        {
            // The declaration is reset first, so a later GetCounts cannot use a declaration that
            // belonged to the previous exam or class.
            declarationId = 0;
            declarations = null;
            if (examId > 0 && !string.IsNullOrEmpty(classId))
            {
                declarations = await decl.GetDeclarationsAsync(classId, examId);
            }
            StateHasChanged();
        }

        async Task GetExam(ChangeEventArgs e)
        {
            var v = e?.Value?.ToString();
            if (!string.IsNullOrEmpty(v))
            {
                // long.Parse throws a FormatException if the selected value is non-empty but not
                // numeric.
                examId = long.Parse(v);
                await GetDeclarations();
            }
        }

        async Task GetClass(ChangeEventArgs e)
        {
            var v = e?.Value?.ToString();
            if (!string.IsNullOrEmpty(v))
            {
                classId = v;
                await GetDeclarations();
            }
        }

        void GetDeclaration(ChangeEventArgs e)
        {
            var v = e?.Value?.ToString();
            // An empty choice maps to 0, which GetCounts treats as no declaration; choosing a
            // declaration does not load counts by itself.
            declarationId = string.IsNullOrEmpty(v) ? 0 : long.Parse(v);
        }

        protected override async Task OnParametersSetAsync()
        {
            // Both lists reload on each parameter set, for the teacher whose id State holds.
            classes = await klass.GetClassesByTeacherAsync(State.Id, false);
            exams = await xam.GetWipExamsAsync();
        }

        async void Add()
        {
            addVisible = true;
            StateHasChanged();

            State.VisiblePops.Add("Add Consultation Count");
            while (State.VisiblePops.Contains("Add Consultation Count"))
            {
                await Task.Delay(1);
            }
            // Counts are refreshed after the popup closes so a new count shows up; this does
            // nothing while declarationId is 0.
            await GetCounts();
            addVisible = false;
            StateHasChanged();
        }
    }
}
