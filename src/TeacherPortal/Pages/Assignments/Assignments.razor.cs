/*
 * Shows the add-assignment popup: it sets the flag, adds its key to State.VisiblePops, polls every
 * millisecond until something removes the key, then hides it.
 */
using AlrivelSchooling.Dtos;
using Microsoft.AspNetCore.Components;

namespace TeacherPortal.Pages.Assignments
{
    public partial class Assignments
    {
        bool addVisible;

        [Inject]
        State State { get; set; } = default!;

        async void Add()
        {
            addVisible = true;
            StateHasChanged();

            State.VisiblePops.Add("Add Assignment");
            while (State.VisiblePops.Contains("Add Assignment"))
            {
                await Task.Delay(1);
            }
            addVisible = false;
            StateHasChanged();
        }
    }
}
