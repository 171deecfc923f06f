/*
 * Backs a dialog for editing a consultation declaration. Each parameter change reloads the
 * teacher's classes, the exams from GetWipExamsAsync and the declaration with Id. It copies that
 * declaration's class, exam, id and possible value into post, and Save sends post to EditAsync.
 */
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
        [Inject] private ClientConsultationDeclaration decl { get; set; }

        /// <summary>
        /// The id of the declaration to edit.
        /// </summary>
        [Parameter] public long Id { get; set; }
        /// <summary>
        /// Whether or not to display this dialog.
        /// </summary>
        [Parameter] public bool Visible { get; set; }

        [Inject] private ClientExam xam { get; set; }
        [Inject] private ClientClass klass { get; set; }
        private IEnumerable<ClassResult> classes;
        private IEnumerable<Exam> exams;

        private ConsultationDeclarationPost post = new ConsultationDeclarationPost();
        private string msg = string.Empty;
        private bool visible;

        protected override async Task OnParametersSetAsync()
        {
            classes = await klass.GetClassesByTeacherAsync(State.Id);
            exams = await xam.GetWipExamsAsync();

            ConsultationDeclarationResult data = await decl.GetDeclarationAsync(Id);
            // When no declaration comes back, post keeps its earlier values, which start as an
            // empty ConsultationDeclarationPost.
            if (data is not null)
                post = new ConsultationDeclarationPost
                {
                    ClassId = data.Class.Id,
                    ExamId = data.Exam.Id,
                    Id = data.Id,
                    Possible = data.Possible
                };
        }

        private async void Save()
        {
            OperationResult op = await decl.EditAsync(post);
            if (op.IsSuccess)
            {
                // Success only sets the private visible flag, which is separate from the Visible
                // parameter, and msg is left as it was.
                visible = true;
            }
            else msg = op.Message;

            // The handler is async void, so this call renders the result once the edit call has
            // finished.
            StateHasChanged();
        }
    }
}
