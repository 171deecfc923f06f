/*
 * Lets a teacher pick an exam and a form, then loads the class teacher remarks for that pair,
 * sorted by student name. OnParametersSetAsync fills both pick lists from the services. GetExam
 * and GetForm only record the choices, and GetNotes fetches once both are set.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using MercuryClient.Data;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;

namespace TeacherPortal.Pages.Exams.Checks
{
    public partial class CheckClassTeacherRemarks
    {

        [Inject]
        private State State { get; set; }

        [Inject]
        private ClientExam xam { get; set; }

        [Inject]
        private ClientForm form { get; set; }

        [Inject]
        private ClientAdminComment note { get; set; }

        private IEnumerable<AdminCommentDto> notes;

        private IEnumerable<Form> forms;

        private IEnumerable<Exam> exams;

        private long examId;

        private bool busy;

        private string formId;

        private async Task GetNotes()
        {
            // Does nothing until an exam id above zero and a form id are both chosen, so an
            // incomplete selection keeps the previous notes.
            if (examId > 0 && !string.IsNullOrEmpty(formId))
            {
                busy = true;

                // Re-render before the await so the busy state shows while the remarks load.
                StateHasChanged();

                notes = await note.GetClassTeacherRemarks(examId, formId);

                // Null-safe on Student: a remark with no student gets a null key, and null keys
                // sort first.
                notes = notes.OrderBy(x => x.Student?.FullName);

                busy = false;

                StateHasChanged();
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            forms = await form.GetLocalFormsAsync(State.Id);

            exams = await xam.GetWipExamsAsync();
        }

        private void GetExam(ChangeEventArgs e)
        {
            var id = e?.Value?.ToString();

            if (id != null && !string.IsNullOrEmpty(id))
            {
                examId = long.Parse(id);
            }
        }

        private void GetForm(ChangeEventArgs e)
        {
            var id = e?.Value?.ToString();

            if (id != null && !string.IsNullOrEmpty(id))
            {
                formId = id;
            }
        }
    }
}
