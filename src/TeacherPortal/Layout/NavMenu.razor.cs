/*
 * Sticky navigation bar built by hand: a home icon link, then a collapsible container with five
 * NavLink entries (Classes, Exams, Consultations, Registers, Assignments), then a logo image. Each
 * entry is a titled div that wraps a NavLink holding an icon span and a label span. NavLink adds
 * the "visited" class only when the current URL equals the link's href. A separate boolean records
 * a collapsed state. NavMenuCssClass turns that boolean into a class name, and ToggleNavMenu flips
 * it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using System.Linq;
namespace TeacherPortal.Layout
{
    public class NavMenu : ComponentBase
    {
        /// <summary>
        /// Starts true, so the menu counts as collapsed until ToggleNavMenu is first called.
        /// </summary>
        private bool collapseNavMenu = true;

        /// <summary>
        /// Gives "collapse" while collapsed and null otherwise; Blazor leaves out an attribute
        /// whose value is null.
        /// </summary>
        private string? NavMenuCssClass => collapseNavMenu ? "collapse" : null;

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders,
        /// and each one is used once. Every Open call must be closed in reverse order, or the tree
        /// is invalid.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sticky");
            builder.AddAttribute(2, "b-43ee7marx2");
            // The home link is static markup, so it is not highlighted by the active-route logic.
            builder.AddMarkupContent(3, "<div class=\"home-lander\" title=\"Home\" b-43ee7marx2><a href=\"/\" b-43ee7marx2><span class=\"oi oi-home\" b-43ee7marx2></span></a></div>\r\n    ");
            // This div holds the five menu items and the logo, and is closed second from last.
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "collapsible");
            builder.AddAttribute(6, "b-43ee7marx2");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "collapsible-item darkerpurple");
            builder.AddAttribute(9, "title", "Classes");
            builder.AddAttribute(10, "b-43ee7marx2");
            builder.OpenComponent<NavLink>(11);
            // "visited" is the class NavLink adds to its anchor while the route is active.
            builder.AddComponentParameter(12, "ActiveClass", "visited");
            builder.AddComponentParameter(13, "href", "/classes");
            // NavLinkMatch.All matches the whole URL, so a deeper path such as /classes/5 leaves
            // this item unhighlighted; Prefix would highlight it too.
            builder.AddComponentParameter(14, "Match", NavLinkMatch.All);
            // The icon and label are given as ChildContent, and NavLink renders them inside its
            // anchor.
            builder.AddAttribute(15, "ChildContent", new RenderFragment(link =>
            {
                link.AddMarkupContent(16, "<span class=\"fi-torsos-all-female\" b-43ee7marx2></span>\r\n                ");
                link.AddMarkupContent(17, "<span class=\"collapsible-item-description\" b-43ee7marx2>Classes</span>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            // Whitespace markup between items is layout only; it can be removed if every later
            // sequence number stays unique.
            builder.AddMarkupContent(18, "\r\n        ");

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "collapsible-item darkerpurple");
            builder.AddAttribute(21, "title", "Exams");
            builder.AddAttribute(22, "b-43ee7marx2");
            builder.OpenComponent<NavLink>(23);
            builder.AddComponentParameter(24, "ActiveClass", "visited");
            builder.AddComponentParameter(25, "href", "/exams");
            builder.AddComponentParameter(26, "Match", NavLinkMatch.All);
            builder.AddAttribute(27, "ChildContent", new RenderFragment(link =>
            {
                link.AddMarkupContent(28, "<span class=\"fi-page-filled\" b-43ee7marx2></span>\r\n                ");
                link.AddMarkupContent(29, "<span class=\"collapsible-item-description\" b-43ee7marx2>Exams</span>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(30, "\r\n        ");

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "collapsible-item darkerpurple");
            builder.AddAttribute(33, "title", "Consultations");
            builder.AddAttribute(34, "b-43ee7marx2");
            builder.OpenComponent<NavLink>(35);
            builder.AddComponentParameter(36, "ActiveClass", "visited");
            builder.AddComponentParameter(37, "href", "/consultations");
            builder.AddComponentParameter(38, "Match", NavLinkMatch.All);
            builder.AddAttribute(39, "ChildContent", new RenderFragment(link =>
            {
                link.AddMarkupContent(40, "<span class=\"fi-comments\" b-43ee7marx2></span>\r\n                ");
                link.AddMarkupContent(41, "<span class=\"collapsible-item-description\" b-43ee7marx2>Consultations</span>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(42, "\r\n        ");

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "collapsible-item darkerpurple");
            builder.AddAttribute(45, "title", "Registers");
            builder.AddAttribute(46, "b-43ee7marx2");
            builder.OpenComponent<NavLink>(47);
            builder.AddComponentParameter(48, "ActiveClass", "visited");
            // The href differs from the "Registers" label, so a matching page has to be routed at
            // /class-register.
            builder.AddComponentParameter(49, "href", "/class-register");
            builder.AddComponentParameter(50, "Match", NavLinkMatch.All);
            builder.AddAttribute(51, "ChildContent", new RenderFragment(link =>
            {
                link.AddMarkupContent(52, "<span class=\"fi-calendar\" b-43ee7marx2></span>\r\n                ");
                link.AddMarkupContent(53, "<span class=\"collapsible-item-description\" b-43ee7marx2>Registers</span>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(54, "\r\n        ");

            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "collapsible-item darkerpurple");
            builder.AddAttribute(57, "title", "Assignments");
            builder.AddAttribute(58, "b-43ee7marx2");
            builder.OpenComponent<NavLink>(59);
            builder.AddComponentParameter(60, "ActiveClass", "visited");
            builder.AddComponentParameter(61, "href", "/assignments");
            builder.AddComponentParameter(62, "Match", NavLinkMatch.All);
            builder.AddAttribute(63, "ChildContent", new RenderFragment(link =>
            {
                link.AddMarkupContent(64, "<span class=\"fi-book\" b-43ee7marx2></span>\r\n                ");
                link.AddMarkupContent(65, "<span class=\"collapsible-item-description\" b-43ee7marx2>Assignments</span>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(66, "\r\n        \r\n        ");

            // The logo's relative src resolves against the document's base path.
            builder.AddMarkupContent(67, "<div class=\"profile\" b-43ee7marx2><img src=\"images/logo.jpg\" alt=\"logo\" b-43ee7marx2></div>");
            // The first CloseElement ends the collapsible div and the second ends the outer sticky
            // div, mirroring the two OpenElement calls at the top.
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Flipping the flag changes NavMenuCssClass between "collapse" and null.
        /// </summary>
        private void ToggleNavMenu()
        {
            collapseNavMenu = !collapseNavMenu;
        }

    }
}
