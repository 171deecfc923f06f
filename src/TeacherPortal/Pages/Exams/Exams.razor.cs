/*
 * Page at /exams that loads the work-in-progress exams each time parameters are set. It also loads
 * the local forms for State.Id, but only when that Id is non-empty.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Text.Json;

namespace TeacherPortal.Pages.Exams
{
    [Route("/exams")]
    public partial class Exams : ComponentBase
    {        
        private Exam exam = new();

        [Inject]
        private State State { get; set; }
        [Inject]
        private ClientForm form { get; set; }
        [Inject]
        private ClientExam xam { get; set; }
        private IEnumerable<Exam>? exams;
        private IEnumerable<Form>? forms;

        protected override async Task OnParametersSetAsync()
        {            
            exams = await xam.GetWipExamsAsync();
            // With no Id, forms stays null, or keeps its earlier value after a previous load.
            if (!string.IsNullOrEmpty(State.Id))
            {
                forms = await form.GetLocalFormsAsync(State.Id);
            }
        }

    }
}
