using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

namespace TeacherPortal.Layout;

public class MainLayout : LayoutComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // NavMenu takes no parameters, so it is opened and closed straight away.
        builder.OpenComponent<NavMenu>(0);
        builder.CloseComponent();
        builder.AddMarkupContent(1, "\r\n");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "page");
        // A valueless attribute, repeated on each element below, lets this component's scoped CSS
        // match them.
        builder.AddAttribute(4, "b-9eqf2zuza2");
        builder.AddContent(5, Body);
        builder.AddMarkupContent(6, "\r\n    ");
        builder.OpenElement(7, "footer");
        builder.AddAttribute(8, "class", "bg-light text-center p-2 m-2 text-sm-center");
        builder.AddAttribute(9, "b-9eqf2zuza2");
        builder.OpenElement(10, "p");
        builder.AddAttribute(11, "b-9eqf2zuza2");
        builder.AddMarkupContent(12, "\r\n            &copy; Riverside Academy (");
        // The year comes from the local clock and is read again on every render, so it changes
        // without any redeploy.
        builder.AddContent(13, DateTime.Now.Year);
        builder.AddMarkupContent(14, ") ~\r\n            ");
        // This span is inserted as raw HTML and is not escaped.
        builder.AddMarkupContent(15, "<span class=\"fst-italic text-secondary\" b-9eqf2zuza2>\r\n                Powered by\r\n                <a href=\"https://dev.example\" target=\"_blank\" b-9eqf2zuza2>Brightline</a></span>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
