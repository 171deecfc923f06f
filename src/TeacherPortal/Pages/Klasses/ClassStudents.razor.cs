/*
 * Loads one class by the route ID and shows a table of its students, with links to view or add
 * each student's subject marks. Each time parameters are set, OnParametersSetAsync resets the page
 * to its loading state, fetches the class, and then fetches its students by the returned class Id.
 * BuildRenderTree reads the shared fields klass, students and loading to choose what to show. A
 * populated students list gives the table; a null list after loading gives NoData; otherwise a
 * Busy spinner shows.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.ResultDtos;
using Microsoft.AspNetCore.Components;

namespace TeacherPortal.Pages.Klasses;

/// <summary>
/// The ID segment binds to the ID parameter and is passed unchanged both to GetClassAsync and into
/// each row's mark links.
/// </summary>
[Route("/class-students/{ID}")]
public class ClassStudents: ComponentBase
{
    [Inject] private MercuryClient.Repos.ClientStudent student { get; set; } = default!;
    [Inject] private MercuryClient.Repos.ClientClass subject { get; set; } = default!;
    /// <summary>
    /// This is a placeholder with its nested Form and Subject filled in, so the render before the
    /// fetch finishes has a non-null class to read. The fetch then replaces it and may set it to
    /// null.
    /// </summary>
    private ClassResult klass = new() { Form = new() { Description = "" }, Subject = new() { Name = "" } };
    /// <summary>
    /// A null value means "not loaded yet" or "class not found". An empty list still counts as
    /// loaded and renders a table with no rows.
    /// </summary>
    private IEnumerable<StudentDto>? students;

    /// <summary>
    /// This separates the two null-students cases: true shows the Busy spinner, false shows NoData.
    /// </summary>
    private bool loading = true;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The header is skipped when GetClassAsync returned null, because it reads klass.Name.
        if (klass != null)
        {
            __builder.OpenElement(0, "h3");
            __builder.AddContent(1, klass.Name);
            __builder.AddContent(2, " Students");
            __builder.CloseElement();
        }
        // There are three outcomes, checked in order: a students list gives the table, a finished
        // load with no list gives NoData, and anything else gives the Busy indicator.
        if (students != null)
        {
            __builder.OpenElement(3, "table");
            __builder.AddAttribute(4, "class", "table small table-responsive table-striped");
            __builder.AddMarkupContent(5, "<thead class=\"text-white bg-black\"><tr><th>Full Name</th>\r\n                <th>Sex</th>\r\n                <th>Age</th>\r\n                <th></th></tr></thead>\r\n        ");
            __builder.OpenElement(6, "tbody");
            foreach (var item in students)
            {
                __builder.OpenElement(7, "tr");
                __builder.OpenElement(8, "td");
                __builder.AddContent(9, item.FullName);
                __builder.CloseElement();
                __builder.AddMarkupContent(10, "\r\n                    ");
                __builder.OpenElement(11, "td");
                __builder.AddContent(12, item.Sex.ToString());
                __builder.CloseElement();
                __builder.AddMarkupContent(13, "\r\n                    ");
                __builder.OpenElement(14, "td");
                __builder.AddContent(15, item.Age);
                __builder.CloseElement();
                __builder.AddMarkupContent(16, "\r\n                    ");
                __builder.OpenElement(17, "td");
                __builder.OpenElement(18, "a");
                // The link combines the student's Id with the route ID. For example, student 7 in
                // class route "12" gives "/student-marks/7/12", and the next link gives
                // "/work/add-student-marks/7/12".
                __builder.AddAttribute(19, "href", "/student-marks/" + item.Id + "/" + ID);
                __builder.AddAttribute(20, "class", "text-decoration-none");
                __builder.AddMarkupContent(21, "<span class=\"oi oi-clipboard\"></span> View Subject Marks\r\n                        ");
                __builder.CloseElement();
                __builder.AddMarkupContent(22, " |\r\n                        ");
                __builder.OpenElement(23, "a");
                __builder.AddAttribute(24, "href", "/work/add-student-marks/" + item.Id + "/" + ID);
                __builder.AddAttribute(25, "class", "text-decoration-none");
                __builder.AddMarkupContent(26, "<span class=\"oi oi-clipboard\"></span> Add Subject Marks\r\n                        ");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else if (!loading)
        {
            __builder.OpenComponent<global::AlrivelComponents.Components.NoData>(27);
            __builder.AddComponentParameter(28, "DetailData", "students");
            __builder.CloseComponent();
        }
        else
        {
            __builder.OpenComponent<global::AlrivelComponents.Components.Busy>(29);
            __builder.AddComponentParameter(30, "Inline", true);
            __builder.AddComponentParameter(31, "Text", "Getting students...");
            __builder.CloseComponent();
        }
    }

    [Parameter] public string ID { get; set; } = default!;
    protected override async Task OnParametersSetAsync()
    {
        // Clearing students here stops a list from the previous route ID from showing while a new
        // class loads.
        loading = true;
        students = null;
        klass = await subject.GetClassAsync(ID);

        // When the class is not found, students stays null. With loading set to false below, the
        // page then renders NoData instead of the spinner.
        if (klass != null)
        {
            // Students are looked up by the Id of the fetched class, not by the raw route string.
            students = await student.GetStudentsByClassAsync(klass.Id);
        }
        loading = false;
    }
}
