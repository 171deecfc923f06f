/*
 * Renders a modal with Title, a close button and ChildContent, and keeps State.VisiblePops in step
 * when the pop closes. Clicking the close button removes every entry equal to Title, hides the box
 * and reports false through VisibleChanged. Any parameter update with Visible false removes those
 * entries too. This component never adds the title itself.
 */
using AlrivelSchooling.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace AlrivelComponents.Components;

/// <summary>A modal pop-up; closing it removes its Title from State.VisiblePops, which the pages wait on.</summary>
public class PopContainer : ComponentBase
{
    [Inject] private State State { get; set; }

    [Parameter] public string Title { get; set; }
    [Parameter] public bool Visible { get; set; }
    [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void OnParametersSet()
    {
        // Covers a parent closing the pop by passing Visible false, which never goes through
        // Close.
        if (!Visible) State.VisiblePops.RemoveAll(x => x == Title);
    }

    private async Task Close()
    {
        Visible = false;
        // RemoveAll drops duplicates as well, so two pops with the same Title both clear at once.
        State.VisiblePops.RemoveAll(x => x == Title);
        await VisibleChanged.InvokeAsync(false);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!Visible) return;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "overlay");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "pop");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "pop-header");
        builder.OpenElement(6, "h5");
        builder.AddContent(7, Title);
        builder.CloseElement();
        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "type", "button");
        builder.AddAttribute(10, "class", "btn-close");
        builder.AddAttribute(11, "title", "Close");
        builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddContent(13, "×");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "pop-body");
        builder.AddContent(16, ChildContent);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
