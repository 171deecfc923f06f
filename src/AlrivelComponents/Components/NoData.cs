/*
 * Renders an info alert reading "Loading {DetailData}..." while Loading is true and "No
 * {DetailData} found." otherwise. For example, DetailData "marks" gives "No marks found.".
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace AlrivelComponents.Components;

/// <summary>Says that no DetailData was found, or that it is loading.</summary>
public class NoData : ComponentBase
{
    [Parameter] public string DetailData { get; set; }
    [Parameter] public bool Loading { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "alert alert-info text-center m-1");
        builder.OpenElement(2, "p");
        builder.AddContent(3, Loading ? $"Loading {DetailData}..." : $"No {DetailData} found.");
        builder.CloseElement();
        builder.CloseElement();
    }
}
