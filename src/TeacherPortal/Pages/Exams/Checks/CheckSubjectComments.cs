/*
 * Renders a page where the user picks an exam from a dropdown and then loads that exam's subject
 * comments, grouped by class. When parameters are set, the exam list is fetched through the
 * injected exam client while a busy overlay is shown. Choosing an option only stores the parsed
 * exam id. Nothing else is fetched until Submit runs GetNotes, which sends that id together with
 * State.Id to the comment client. The returned groups are sorted by class name and drawn as
 * collapsible sections, each holding a table of student names and comments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MercuryClient.Repos;
using AlrivelSchooling.Models;
using AlrivelSchooling.Dtos;
using MercuryClient.Data;

namespace TeacherPortal.Pages.Exams.Checks;

[Route("/exams/check-subject-comments")]
public class CheckSubjectComments : ComponentBase
{
    [Inject]
    private State State { get; set; } = default!;
    [Inject]
    private ClientExam xam { get; set; } = default!;
    [Inject]
    private ClientTeacher teacher { get; set; } = default!;
    [Inject]
    private ClientAdminComment note { get; set; } = default!;

    /// <summary>
    /// Stays null until the first Submit with a chosen exam; while it is null or empty, the NoData
    /// component is rendered instead of the class sections.
    /// </summary>
    private IEnumerable<TeacherSubjectCheck>? notes;
    private IEnumerable<Exam>? exams;
    /// <summary>
    /// Zero means no exam has been chosen yet; GetNotes does nothing while this is not positive.
    /// </summary>
    private long examId;
    /// <summary>
    /// Passed to NoData as its Loading parameter and set only for the duration of a GetNotes call.
    /// </summary>
    private bool loading = false;
    /// <summary>
    /// Drives the Busy overlay, which is visible only while the exam list is loading in
    /// OnParametersSetAsync.
    /// </summary>
    private bool busy = false;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Web.PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddContent(2, "Check Subject Comments");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\r\n\r\n");
        __builder.OpenComponent<global::AlrivelComponents.Components.Authenticate>(4);
        __builder.AddAttribute(5, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenElement(6, "div");
            __builder2.AddAttribute(7, "class", "container");
            __builder2.AddMarkupContent(8, "<h3>Check Subject Comments</h3>\r\n        <hr>\r\n        ");
            __builder2.OpenElement(9, "div");
            __builder2.AddAttribute(10, "class", "row");
            __builder2.OpenElement(11, "div");
            __builder2.AddAttribute(12, "class", "col-md-6");
            __builder2.OpenElement(13, "div");
            __builder2.AddAttribute(14, "class", "form-floating");
            __builder2.OpenElement(15, "select");
            __builder2.AddAttribute(16, "class", "form-select");
            // The change handler only records the exam id; loading the comments waits for the
            // Submit button.
            __builder2.AddAttribute(17, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.ChangeEventArgs>(this, GetExam));
            __builder2.AddAttribute(18, "placeholder", "Class");
            __builder2.OpenElement(19, "option");
            // This placeholder option has an empty value, so reselecting it leaves examId at the
            // previous exam rather than clearing it.
            __builder2.AddAttribute(20, "value");
            __builder2.AddContent(21, "Select exam");
            __builder2.CloseElement();
            if (exams != null)
            {
                foreach (var exam in exams)
                {
                    __builder2.OpenElement(22, "option");
                    __builder2.AddAttribute(23, "value", exam.Id);
                    __builder2.AddContent(24, exam.Description);
                    __builder2.CloseElement();
                }
            }
            __builder2.CloseElement();
            __builder2.AddMarkupContent(25, "\r\n                    ");
            __builder2.AddMarkupContent(26, "<label for=\"form\">Exam</label>");
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(27, "\r\n            ");
            __builder2.OpenElement(28, "div");
            __builder2.AddAttribute(29, "class", "col-md-6");
            __builder2.OpenElement(30, "button");
            __builder2.AddAttribute(31, "type", "button");
            __builder2.AddAttribute(32, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, GetNotes));
            __builder2.AddAttribute(33, "class", "btn btn-primary");
            __builder2.AddContent(34, "Submit");
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(35, "\r\n        <hr>");
            // The else branch covers both the state before any Submit and a Submit that returned
            // no classes.
            if (notes != null && notes.Any())
            {
                foreach (var cls in notes)
                {
                    __builder2.OpenElement(36, "details");
                    __builder2.OpenElement(37, "summary");
                    __builder2.AddContent(38, cls.ClassName);
                    __builder2.CloseElement();
                    if (cls.Comments != null && cls.Comments.Any())
                    {
                        // Sorts each class's comments by student name; under the default string
                        // comparer, comments with a missing student or name sort first.
                        var comments = cls.Comments.OrderBy(x => x.Student?.FullName).ToList();
                        __builder2.OpenElement(39, "table");
                        __builder2.AddAttribute(40, "class", "table table-responsive-md small table-striped");
                        __builder2.AddMarkupContent(41, "<thead class=\"bg-black text-white\"><tr><th>Student</th>\r\n                                    <th>Comment</th></tr></thead>\r\n                            ");
                        __builder2.OpenElement(42, "tbody");
                        foreach (var note in comments)
                        {
                            __builder2.OpenElement(43, "tr");
                            __builder2.OpenElement(44, "td");
                            __builder2.AddContent(45, note.Student?.FullName);
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(46, "\r\n                                        ");
                            __builder2.OpenElement(47, "td");
                            __builder2.AddContent(48, note.AdminComment.Comment);
                            __builder2.CloseElement();
                            __builder2.CloseElement();
                        }
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                    }
                    __builder2.CloseElement();
                }
            }
            else
            {
                __builder2.OpenComponent<global::AlrivelComponents.Components.NoData>(49);
                __builder2.AddComponentParameter(50, "DetailData", "subject comments");
                __builder2.AddComponentParameter(51, "Loading", loading);
                __builder2.CloseComponent();
            }
            __builder2.CloseElement();
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(52, "\r\n\r\n");
        __builder.OpenComponent<global::AlrivelComponents.Components.Busy>(53);
        __builder.AddComponentParameter(54, "Visible", busy);
        __builder.CloseComponent();
    }

    private async Task GetNotes()
    {
        // Clicking Submit before picking an exam is silently ignored.
        if (examId > 0)
        {
            loading = true;
            // Re-rendering here lets the loading state appear before the await, which may take a
            // while.
            StateHasChanged();
            // State.Id is sent alongside the exam id, so the result depends on whoever the shared
            // State currently identifies.
            notes = await note.GetSubjectComments(examId, State.Id);
            if (notes != null)
            {
                // OrderBy is deferred, so the sort is applied again each time the render
                // enumerates notes, which happens in both the Any check and the foreach.
                notes = notes.OrderBy(x => x.ClassName);
            }
            loading = false;
            StateHasChanged();
        }
    }

    private void GetExam(ChangeEventArgs e)
    {
        // The value arrives as the option's string, for example "42", which becomes examId 42; a
        // null event or value yields null and is skipped.
        var val = e?.Value?.ToString();
        if (val != null && !String.IsNullOrEmpty(val))
        {
            examId = long.Parse(val);
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        busy = true;
        StateHasChanged();
        // The list is fetched again every time parameters are set, not only on first load.
        exams = await xam.GetWipExamsAsync();
        busy = false;
        // Without this render, the dropdown would not show the fetched exams and the overlay would
        // stay visible until some other event triggered a render.
        StateHasChanged();
    }
}
