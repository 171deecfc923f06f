using System.Collections.Generic;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using AlrivelSchooling;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using PdfClient;

namespace TeacherPortal.Pages.Consultations
{
    public partial class EditDeclaration
    {
        [Inject] private State State { get; set; }
        [Inject] private ClientConsultationDeclaration bNote { get; set; }

        /// <summary>
        /// The id of note to edit.
        /// </summary>
        [Parameter] public long Id { get; set; }
        /// <summary>
        /// Whether or not to display this dialog.
        /// </summary>
        [Parameter] public bool Visible { get; set; }

        [Inject] private ClientExam xam { get; set; }
        [Inject] private ClientClass form { get; set; }
        private IEnumerable<ClassResult> classForms;
        private IEnumerable<Exam> exams;

        private ConsultationDeclarationPost note = new ConsultationDeclarationPost();
        private string msg = string.Empty;
        private bool visible;

        protected override async Task OnParametersSetAsync()
        {
            classForms = await form.GetClassesByTeacherAsync(State.Id);
            exams = await xam.GetWipExamsAsync();

            ConsultationDeclarationResult data = await bNote.GetDeclarationAsync(Id);
            if (data is not null)
                note = new ConsultationDeclarationPost
                {
                    ClassId = data.Class.Id,
                    ExamId = data.Exam.Id,
                    Id = data.Id,
                    Possible = data.Possible
                };
        }

        private async void Add()
        {
            OperationResult op = await bNote.EditAsync(note);
            if (op.IsSuccess)
            {
                visible = true;
            }
            else msg = op.Message;

            StateHasChanged();
        }
    }
}
