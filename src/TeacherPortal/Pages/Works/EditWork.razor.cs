/*
 * Code-behind for a form that sends the edited work through the injected work client, then shows
 * either a success state or an error message.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;

namespace TeacherPortal.Pages.Works
{
    public partial class EditWork
    {
        /// <summary>
        /// Set to true only after a successful save; this is separate from the Visible parameter.
        /// </summary>
        private bool visible;

        private string msg = string.Empty;

        [Parameter]
        public WorkPost Work { get; set; }

        [Parameter]
        public ClassResult Class { get; set; }

        [Parameter]
        public bool Visible { get; set; }

        [Inject]
        private ClientClass subject { get; set; }

        [Inject]
        private ClientWork work { get; set; }

        private async void Save()
        {
            var result = await work.EditAsync(Work);
            if (result.IsSuccess)
            {
                visible = true;
                msg = string.Empty;
            }
            else
            {
                // On failure, visible keeps its previous value and only the message changes.
                msg = "Failed to edit the work.";
            }
            // Asks for a re-render because these fields change after the awaited call.
            StateHasChanged();
        }
    }
}
