/*
 * Renders a modal with a tone-coloured header, a title, body content and a single OK button, and
 * renders nothing while Visible is false. Close hides the box locally and reports false through
 * VisibleChanged, so a parent can bind Visible two-way.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace AlrivelComponents.Components;

/// <summary>A modal message, closed by its OK button.</summary>
public class MessageBox : ComponentBase
{
    /// <summary>
    /// Declaration order sets the numeric values, so inserting a member shifts the values of every
    /// member after it.
    /// </summary>
    public enum MessageType { Success, Ok, Error, Information, Info, Failure, Question, Warning }

    [Parameter] public MessageType Type { get; set; }
    [Parameter] public string Title { get; set; }
    [Parameter] public bool Visible { get; set; }
    [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// No response is reported; closing is the only outcome.
    /// </summary>
    private async Task Close()
    {
        Visible = false;
        await VisibleChanged.InvokeAsync(false);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!Visible) return;
        // Several names share a tone: Success and Ok give success, Error and Failure give danger,
        // and Warning gives warning. Information, Info and Question fall through to info.
        var tone = Type switch
        {
            MessageType.Success or MessageType.Ok => "success",
            MessageType.Error or MessageType.Failure => "danger",
            MessageType.Warning => "warning",
            _ => "info"
        };
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "overlay message-overlay");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "pop message-box");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "pop-header tone-" + tone);
        builder.OpenElement(6, "h5");
        builder.AddContent(7, Title);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "pop-body");
        builder.AddContent(10, ChildContent);
        builder.CloseElement();
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "pop-footer");
        builder.OpenElement(13, "button");
        builder.AddAttribute(14, "type", "button");
        builder.AddAttribute(15, "class", "btn btn-primary");
        // Close is bound as a parameterless handler, so the click's MouseEventArgs is ignored.
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddContent(17, "OK");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
