/*
 * Shows one class's students with their mark percentage and forecast grade symbol, colour-coded as
 * pass or fail. OnParametersSetAsync fetches the class by the route ID and, if one is found,
 * fetches the forecast entries for that same ID. It then clears the busy flag. BuildRenderTree
 * renders a table when there are entries and a NoData block otherwise. The Busy component is
 * always rendered, and its visibility follows the busy flag.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.ResultDtos;
using Microsoft.AspNetCore.Components;
using System.Linq;

namespace TeacherPortal.Pages.Klasses;

/// <summary>
/// The id route segment binds case-insensitively to the ID parameter declared below.
/// </summary>
[Route("/classes/forecast-grades/{id}")]
public class ForecastGrades: ComponentBase
{
    [Inject] private MercuryClient.Repos.ClientMark mark { get; set; } = default!;
    [Inject] private MercuryClient.Repos.ClientClass subject { get; set; } = default!;
    /// <summary>
    /// This starts as true so the first render shows the Busy indicator and passes Loading to
    /// NoData. It is set to false once fetching ends, whether or not anything was found.
    /// </summary>
    private bool busy = true;
    /// <summary>
    /// This is a placeholder so the header can render before the fetch completes. The fetch may
    /// replace it with null.
    /// </summary>
    private ClassResult klass = new() { Form = new() { Description = "" }, Subject = new() { Name = "" } };
    /// <summary>
    /// This stays null when the class lookup returns null, which sends rendering to the NoData
    /// branch.
    /// </summary>
    private IEnumerable<AlrivelSchooling.Dtos.ForecastGrade>? entries;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Web.PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddContent(2, "Forecast Grades");
        }
        ));
        __builder.CloseComponent();
        if (klass != null)
        {
            __builder.OpenElement(3, "h3");
            __builder.AddContent(4, klass.Name);
            __builder.AddContent(5, " Students");
            __builder.CloseElement();
        }
        // Both a null list and an empty list fall through to NoData, so a class with no forecasts
        // shows no table at all.
        if (entries != null && entries.Any())
        {
            __builder.OpenElement(6, "table");
            __builder.AddAttribute(7, "class", "table small table-responsive table-striped");
            __builder.AddMarkupContent(8, "<thead class=\"text-white bg-black\"><tr><th>Full Name</th>\r\n                <th>Sex</th>\r\n                <th class=\"text-center\">Mark <br>(%)</th>\r\n                <th class=\"text-center\">Forecast Grade</th></tr></thead>\r\n        ");
            __builder.OpenElement(9, "tbody");
            foreach (var item in entries)
            {
                // One colour is chosen per row from the entry's pass flag and applied to both the
                // mark and the grade cells. For example, a passing entry gives the cell classes
                // "text-center text-success" and "fw-bold text-center text-success".
                var color = item.Entry.IsPass ? "text-success" : "text-danger";
                __builder.OpenElement(10, "tr");
                __builder.OpenElement(11, "td");
                __builder.AddContent(12, item.Student.FullName);
                __builder.CloseElement();
                __builder.AddMarkupContent(13, "\r\n                    ");
                __builder.OpenElement(14, "td");
                __builder.AddContent(15, item.Student.Sex.ToString());
                __builder.CloseElement();
                __builder.AddMarkupContent(16, "\r\n                    ");
                __builder.OpenElement(17, "td");
                __builder.AddAttribute(18, "class", "text-center " + color);
                __builder.AddContent(19, item.Entry.Mark);
                __builder.CloseElement();
                __builder.AddMarkupContent(20, "\r\n                    ");
                __builder.OpenElement(21, "td");
                __builder.AddAttribute(22, "class", "fw-bold text-center " + color);
                __builder.AddAttribute(23, "style", "font-size: larger");
                __builder.AddContent(24, item.Entry.Symbol);
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else
        {
            // NoData also appears during loading, because entries is still null then. It receives
            // busy as Loading so it can tell "still loading" apart from "nothing found".
            __builder.OpenComponent<global::AlrivelComponents.Components.NoData>(25);
            __builder.AddComponentParameter(26, "DetailData", "students");
            __builder.AddComponentParameter(29, "Loading", busy);
            __builder.CloseComponent();
        }
        // The Busy component is always in the tree, outside the table branch. Only its Visible
        // parameter changes as busy flips.
        __builder.OpenComponent<global::AlrivelComponents.Components.Busy>(27);
        __builder.AddComponentParameter(28, "Visible", busy);
        __builder.CloseComponent();
    }

    [Parameter] public string ID { get; set; } = default!;
    protected override async Task OnParametersSetAsync()
    {
        klass = await subject.GetClassAsync(ID);

        if (klass != null)
        {
            // Projections are requested with the raw route ID string rather than with klass.Id.
            // They are fetched only when the class lookup succeeded.
            entries = await mark.GetProjectionsAsync(ID);
        }
        // The busy flag is cleared even when the class was not found, so the page settles on
        // NoData.
        busy = false;
    }
}
