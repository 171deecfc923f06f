/*
 * Renders nothing when Visible is false. Otherwise it renders either an inline span with a small
 * spinner and Text, or a full-page overlay box with a spinner, Text (defaulting to "Please
 * wait...") and, when Progress is positive, a progress bar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace AlrivelComponents.Components;

/// <summary>A spinner with a text: inline, or as an overlay over the page while visible.</summary>
public class Busy : ComponentBase
{
    /// <summary>
    /// Defaults to true, so a Busy placed without setting Visible shows at once.
    /// </summary>
    [Parameter] public bool Visible { get; set; } = true;
    [Parameter] public bool Inline { get; set; }
    [Parameter] public string Text { get; set; }
    /// <summary>Percentage done; a progress bar shows when above 0.</summary>
    [Parameter] public int Progress { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!Visible) return;
        if (Inline)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "busy-inline");
            builder.AddMarkupContent(2, "<span class=\"spinner spinner-sm\"></span> ");
            builder.AddContent(3, Text);
            builder.CloseElement();
            return;
        }
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "overlay busy-overlay");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "busy-box");
        builder.AddMarkupContent(8, "<div class=\"spinner\"></div>");
        builder.OpenElement(9, "p");
        builder.AddContent(10, Text ?? "Please wait...");
        builder.CloseElement();
        // Progress 0 or below hides the bar, and 45 renders a progress element with max 100 and
        // value 45. No clamping is applied, so larger values go through unchanged.
        if (Progress > 0)
        {
            builder.OpenElement(11, "progress");
            builder.AddAttribute(12, "max", "100");
            builder.AddAttribute(13, "value", Progress);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }
}
