/*
 * Layout that places the routed page body inside a single div with class "page".
 */
namespace TeacherPortal.Layout;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

public class LogInLayout : LayoutComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page");
        // The single-argument AddAttribute adds a valueless attribute, so CSS rules scoped to this
        // component can match the div.
        builder.AddAttribute(2, "b-q43i9nu7em");
        builder.AddContent(3, Body);
        builder.CloseElement();
    }
}
