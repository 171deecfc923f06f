/*
 * A routed page that lists the signed-in teacher's classes as cards, each linking to that class's
 * work, students and forecast-grades pages. OnParametersSetAsync calls GetEntries, which fetches
 * the classes through the injected client using the injected State's Id and sorts them by name.
 * BuildRenderTree reads the shared classes and loading fields to show one of three views: the
 * cards, a busy indicator or a no-data notice. A failed fetch is only written to the console, and
 * loading is cleared after success or failure alike.
 */
using AlrivelSchooling.ResultDtos;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using Microsoft.AspNetCore.Components;
using MercuryClient.Repos;

namespace TeacherPortal.Pages.Klasses
{
    /// <summary>
    /// Serves the page at the relative URL /classes.
    /// </summary>
    [Route("/classes")]
    public class Classes : ComponentBase
    {
        /// <summary>
        /// Its Id is passed as the teacher id when fetching classes; it is dereferenced with the
        /// null-forgiving operator, so it must resolve from dependency injection.
        /// </summary>
        [Inject]
        State? State { get; set; }
        /// <summary>
        /// Client whose GetClassesByTeacherAsync supplies the list shown on this page.
        /// </summary>
        [Inject]
        ClientClass? subject { get; set; }
        /// <summary>
        /// Starts true so that renders before the fetch finishes show the busy indicator rather
        /// than the no-data notice.
        /// </summary>
        bool loading = true;
        /// <summary>
        /// Stays null until GetEntries assigns it; render checks it for both null and emptiness.
        /// </summary>
        private IEnumerable<ClassResult>? classes;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            // The whole page is the child content of Authenticate, so whether any of it appears is
            // left to that component.
            builder.OpenComponent<AlrivelComponents.Components.Authenticate>(0);
            builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((builder2) =>
            {
                builder2.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(2);
                builder2.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((builder3) => { builder3.AddContent(4, "Classes"); }));
                builder2.CloseComponent();
                builder2.AddMarkupContent(5, "\r\n    ");
                builder2.AddMarkupContent(6, "<h3 b-y2qpkfaj5f>Classes</h3>\r\n    <hr b-y2qpkfaj5f>\r\n    ");
                builder2.AddMarkupContent(7, "<p b-y2qpkfaj5f><a href=\"/mark-schedule\" b-y2qpkfaj5f><span class=\"oi oi-document\" b-y2qpkfaj5f></span>View Mark Schedules</a></p>\r\n    ");
                builder2.OpenElement(8, "div");
                builder2.AddAttribute(9, "class", "row text-xxs-center");
                builder2.AddAttribute(10, "b-y2qpkfaj5f");
                builder2.OpenElement(11, "div");
                builder2.AddAttribute(12, "class", "col-md-12");
                builder2.AddAttribute(13, "b-y2qpkfaj5f");
                // The data check comes first, so loaded classes show even while loading is still
                // true; a null or empty result shows NoData only once loading is false.
                if (classes != null && classes.Any())
                {
                    builder2.OpenElement(14, "div");
                    builder2.AddAttribute(15, "class", "row g-3 fs-6");
                    builder2.AddAttribute(16, "b-y2qpkfaj5f");
                    // Every class reuses sequence numbers 17 to 48, because render tree diffing
                    // expects each code position to keep one fixed sequence number across
                    // iterations.
                    foreach (var x in classes)
                    {
                        builder2.OpenElement(17, "div");
                        builder2.AddAttribute(18, "class", "col-md-2 col-6 g-1 klass");
                        builder2.AddAttribute(19, "b-y2qpkfaj5f");
                        builder2.OpenElement(20, "div");
                        builder2.AddAttribute(21, "class", "card text-center");
                        builder2.AddAttribute(22, "b-y2qpkfaj5f");
                        builder2.OpenElement(23, "div");
                        builder2.AddAttribute(24, "class", "card-header");
                        builder2.AddAttribute(25, "b-y2qpkfaj5f");
                        builder2.OpenElement(26, "div");
                        builder2.AddAttribute(27, "class", "card-title");
                        builder2.AddAttribute(28, "b-y2qpkfaj5f");
                        builder2.AddMarkupContent(29, "<span class=\"fi-torsos-all-female\" b-y2qpkfaj5f></span> <br b-y2qpkfaj5f> ");
                        builder2.AddContent(30, x.Name);
                        builder2.CloseElement();
                        builder2.CloseElement();
                        builder2.AddMarkupContent(31, "\r\n                                ");
                        builder2.OpenElement(32, "div");
                        builder2.AddAttribute(33, "class", "card-body");
                        builder2.AddAttribute(34, "b-y2qpkfaj5f");
                        builder2.OpenElement(35, "a");
                        // Links are the route prefix plus the class Id, so a class with Id 12
                        // links to /work/12.
                        builder2.AddAttribute(36, "href", "/work/" + x.Id);
                        builder2.AddAttribute(37, "b-y2qpkfaj5f");
                        builder2.AddMarkupContent(38, "<span class=\"oi oi-clipboard\" b-y2qpkfaj5f></span> Work\r\n                                    ");
                        builder2.CloseElement();
                        builder2.AddMarkupContent(39, "\r\n                                    <br b-y2qpkfaj5f>\r\n                                    ");
                        builder2.OpenElement(40, "a");
                        builder2.AddAttribute(41, "href", "/class-students/" + x.Id);
                        builder2.AddAttribute(42, "b-y2qpkfaj5f");
                        builder2.AddMarkupContent(43, "<span class=\"oi oi-people\" b-y2qpkfaj5f></span> Class Students\r\n                                    ");
                        builder2.CloseElement();
                        builder2.AddMarkupContent(44, "\r\n                                    <br b-y2qpkfaj5f>\r\n                                    ");
                        builder2.OpenElement(45, "a");
                        builder2.AddAttribute(46, "href", "/classes/forecast-grades/" + x.Id);
                        builder2.AddAttribute(47, "b-y2qpkfaj5f");
                        builder2.AddMarkupContent(48, "<span class=\"oi oi-action-redo\" b-y2qpkfaj5f></span> Forecast Grades\r\n                                    ");
                        builder2.CloseElement();
                        builder2.CloseElement();
                        builder2.CloseElement();
                        builder2.CloseElement();
                    }
                    builder2.CloseElement();
                }
                else if (loading == true)
                {
                    // Inline busy indicator shown only while loading is true and no classes are
                    // available.
                    builder2.OpenComponent<AlrivelComponents.Components.Busy>(49);
                    builder2.AddComponentParameter(50, "Inline", true);
                    builder2.AddComponentParameter(51, "Text", "Getting classes...");
                    builder2.CloseComponent();
                }
                else
                {
                    // Shown when loading has finished and the list is null or empty.
                    builder2.OpenComponent<AlrivelComponents.Components.NoData>(52);
                    builder2.AddComponentParameter(53, "DetailData", "classes");
                    builder2.CloseComponent();
                }
                builder2.CloseElement();
                builder2.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs each time parameters are set, so the list is fetched again on every such call, not
        /// only on first render.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            try
            {
                await GetEntries();
            }
            catch (Exception x)
            {
                // Exceptions from the fetch are written to the console and not rethrown, so the
                // page keeps rendering and classes keeps whatever value it had.
                Console.WriteLine(x.Message);
                StateHasChanged();
            }
            loading = false;
        }

        private async Task GetEntries()
        {
            // A null result leaves classes null, which after loading ends shows the NoData view.
            classes = await subject!.GetClassesByTeacherAsync(State!.Id, false);
            if (classes != null)
            {
                // ToList materialises the sorted order, so the Any check and the foreach during
                // render enumerate a fixed list and do not re-run the sort.
                classes = classes.OrderBy(x => { return x.Name; }).ToList<ClassResult>();
            }
        }
    }
}
