/*
 * Renders a modal with a coloured header, a title, body content and two buttons whose labels and
 * responses depend on Type: OK and Cancel for Question, Yes and No for the other types. A click
 * runs Answer, which reports Response through ResponseChanged and then hides the box through
 * VisibleChanged, so a parent can bind both two-way. While Visible is false, nothing renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace AlrivelComponents.Components;

/// <summary>A modal question: Yes/No for Warning and Danger boxes, OK/Cancel for Question boxes.
/// A click sets Response, then hides the box.</summary>
public class InteractionBox : ComponentBase
{
    public enum MessageType { Question, Warning, Danger }
    public enum ResponseType { None, Yes, No, OK, Cancel }

    [Parameter] public MessageType Type { get; set; }
    [Parameter] public string Title { get; set; }
    [Parameter] public ResponseType Response { get; set; }
    [Parameter] public EventCallback<ResponseType> ResponseChanged { get; set; }
    [Parameter] public bool Visible { get; set; }
    [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// Response is raised before the box is hidden, so a parent learns the answer ahead of the
    /// close.
    /// </summary>
    private async Task Answer(ResponseType response)
    {
        Response = response;
        await ResponseChanged.InvokeAsync(response);
        // Set locally so that this component's next render shows nothing, without waiting for the
        // parent to pass false.
        Visible = false;
        await VisibleChanged.InvokeAsync(false);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!Visible) return;
        // Question maps to (OK, Cancel), while Warning and Danger map to (Yes, No).
        var (yes, no) = Type == MessageType.Question
            ? (ResponseType.OK, ResponseType.Cancel)
            : (ResponseType.Yes, ResponseType.No);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "overlay message-overlay");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "pop message-box");
        builder.OpenElement(4, "div");
        // Question gives tone-info, Warning gives tone-warning, and Danger gives tone-danger.
        builder.AddAttribute(5, "class", "pop-header tone-" + (Type == MessageType.Question ? "info" : Type.ToString().ToLower()));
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
        // Only Danger boxes get a red confirm button.
        builder.AddAttribute(15, "class", Type == MessageType.Danger ? "btn btn-danger" : "btn btn-primary");
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Answer(yes)));
        // The button text is the enum name, for example "OK" or "Yes".
        builder.AddContent(17, yes.ToString());
        builder.CloseElement();
        builder.OpenElement(18, "button");
        builder.AddAttribute(19, "type", "button");
        builder.AddAttribute(20, "class", "btn btn-secondary");
        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Answer(no)));
        builder.AddContent(22, no.ToString());
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
