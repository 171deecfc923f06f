/*
 * Renders its child content only while State holds a logged-in teacher. Otherwise, on each
 * parameter update, it saves the current base-relative address in State.Url and navigates to
 * /login, rendering nothing in the meantime.
 */
using AlrivelSchooling.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace AlrivelComponents.Components;

/// <summary>Shows its content to a logged-in teacher; otherwise keeps the address and goes to /login.</summary>
public class Authenticate : ComponentBase
{
    [Inject] private State State { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }

    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void OnParametersSet()
    {
        if (State.IsUserLoggedIn) return;
        // Saved before NavigateTo, because afterwards Navigation.Uri would name the login page.
        State.Url = Navigation.ToBaseRelativePath(Navigation.Uri);
        Navigation.NavigateTo("/login");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (State.IsUserLoggedIn) builder.AddContent(0, ChildContent);
    }
}
