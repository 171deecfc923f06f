/*
 * Loads the teacher's local forms, keyed by the injected State's Id, and the work-in-progress
 * exams whenever parameters are set. Choosing a form fetches that form's students. Submitting
 * sends the bound note through the note client. Success clears the message and sets the local
 * visible flag, and failure shows the service's message.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.PostDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace TeacherPortal.Pages.Exams.Comments
{
    public partial class AddBehaviourNote : ComponentBase
    {        
        private BehaviourNotePost note = new BehaviourNotePost();
        private string msg = string.Empty;
        [Parameter]
        public bool Visible { get; set; }
        private IEnumerable<Form>? classForms;
        private IEnumerable<StudentDto>? students;
        private IEnumerable<Exam>? exams;
        [Inject]
        private AlrivelSchooling.Dtos.State State { get; set; }
        [Inject]
        private ClientNote bNote { get; set; }
        [Inject]
        private ClientExam xam { get; set; }
        [Inject]
        private ClientStudent std { get; set; }
        [Inject]
        private ClientForm form { get; set; }
        private bool visible;

        protected override async Task OnParametersSetAsync()
        {            
            classForms = await form.GetLocalFormsAsync(State.Id);
            exams = await xam.GetWipExamsAsync();
        }

        /// <summary>
        /// Runs on a form selection change. A null or empty value keeps the previous student list
        /// but still re-renders.
        /// </summary>
        private async void GetStudents(ChangeEventArgs e)
        {
            string? id = e?.Value?.ToString();
            if (!string.IsNullOrEmpty(id))
            {
                students = await std.GetStudentsByFormAsync(id);
            }
            // The handler returns void, so nothing awaits it, and this call makes the loaded
            // students appear.
            StateHasChanged();
        }

        private async void Add()
        {
            var result = await bNote.AddAsync(note);

            if (result.IsSuccess)
            {
                // A new instance carries over Note, StudentId and Type, and any other properties
                // take their defaults.
                note = new BehaviourNotePost
                {
                    Note = note.Note,
                    StudentId = note.StudentId,
                    Type = note.Type
                };
                msg = string.Empty;
                visible = true;
            }
            else
            {
                msg = result.Message;
            }

            StateHasChanged();
        }
    }
}
