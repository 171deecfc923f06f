/*
 * Builds the page that lists one mark editor per student for a single piece of work. A read-only
 * header row shows the class name and the work's date, description and possible mark. Below it
 * comes either a form of per-student AddBulkMark editors or an info notice. All shown values come
 * from fields in the other part of this class, which OnParametersSetAsync and AddAll set, so each
 * re-render shows their current state. Submitting the form with valid data runs AddAll, and a
 * MessageBox and a Busy overlay at the end of the page are driven by those same fields.
 */
using AlrivelComponents.Components;

using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

using MercuryClient.Repos;

using Microsoft.AspNetCore.Components;

namespace TeacherPortal.Pages.Works;

[Route("/work/add-bulk-marks/{workid}")]
public partial class AddBulkMarks : ComponentBase
{
    /// <summary>
    /// Each integer given to the builder is a fixed sequence number for that spot in the render
    /// tree, and Blazor's diffing matches frames between renders by these numbers, so they must
    /// stay unique and in rising order when markup is added or moved.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Sets the browser tab title through the PageTitle component, whose text comes from its
        // ChildContent fragment.
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddContent(2, "Add Class Marks");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\r\n");
        __builder.AddMarkupContent(4, "<h3 b-62lihhi6k0>Add Class Marks</h3>\r\n<hr b-62lihhi6k0>\r\n");
        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "row");
        __builder.AddAttribute(7, "b-62lihhi6k0");
        __builder.OpenElement(8, "div");
        __builder.AddAttribute(9, "class", "col-md-3");
        __builder.AddAttribute(10, "b-62lihhi6k0");
        __builder.OpenElement(11, "div");
        __builder.AddAttribute(12, "class", "form-floating");
        __builder.AddAttribute(13, "b-62lihhi6k0");
        __builder.OpenElement(14, "input");
        __builder.AddAttribute(15, "type", "text");
        __builder.AddAttribute(16, "class", "form-control");
        __builder.AddAttribute(17, "id", "class");
        // The null-conditional access keeps rendering from throwing when the class lookup has
        // replaced klass with null.
        __builder.AddAttribute(18, "value", klass?.Name);
        // An attribute added with no value is written as a boolean attribute, so every header
        // input renders disabled and cannot be edited.
        __builder.AddAttribute(19, "disabled");
        __builder.AddAttribute(20, "b-62lihhi6k0");
        __builder.CloseElement();
        __builder.AddMarkupContent(21, "\r\n            ");
        __builder.AddMarkupContent(22, "<label b-62lihhi6k0>Class</label>");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(23, "\r\n    ");
        __builder.OpenElement(24, "div");
        __builder.AddAttribute(25, "class", "col-md-3");
        __builder.AddAttribute(26, "b-62lihhi6k0");
        __builder.OpenElement(27, "div");
        __builder.AddAttribute(28, "class", "form-floating");
        __builder.AddAttribute(29, "b-62lihhi6k0");
        __builder.OpenElement(30, "input");
        __builder.AddAttribute(31, "type", "text");
        __builder.AddAttribute(32, "class", "form-control disabled");
        __builder.AddAttribute(33, "id", "class");
        // Formats the date day first, then month, then four-digit year, separated by slashes;
        // until the work loads this shows the default of a new Work.
        __builder.AddAttribute(34, "value", currentWork.Date.ToString("dd/MM/yyyy"));
        __builder.AddAttribute(35, "disabled");
        __builder.AddAttribute(36, "b-62lihhi6k0");
        __builder.CloseElement();
        __builder.AddMarkupContent(37, "\r\n            ");
        __builder.AddMarkupContent(38, "<label b-62lihhi6k0>Date</label>");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(39, "\r\n    ");
        __builder.OpenElement(40, "div");
        __builder.AddAttribute(41, "class", "col-md-3");
        __builder.AddAttribute(42, "b-62lihhi6k0");
        __builder.OpenElement(43, "div");
        __builder.AddAttribute(44, "class", "form-floating");
        __builder.AddAttribute(45, "b-62lihhi6k0");
        __builder.OpenElement(46, "input");
        __builder.AddAttribute(47, "type", "text");
        __builder.AddAttribute(48, "class", "form-control disabled");
        __builder.AddAttribute(49, "id", "class");
        __builder.AddAttribute(50, "value", currentWork.Description);
        __builder.AddAttribute(51, "disabled");
        __builder.AddAttribute(52, "b-62lihhi6k0");
        __builder.CloseElement();
        __builder.AddMarkupContent(53, "\r\n            ");
        __builder.AddMarkupContent(54, "<label b-62lihhi6k0>Description</label>");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(55, "\r\n    ");
        __builder.OpenElement(56, "div");
        __builder.AddAttribute(57, "class", "col-md-3");
        __builder.AddAttribute(58, "b-62lihhi6k0");
        __builder.OpenElement(59, "div");
        __builder.AddAttribute(60, "class", "form-floating");
        __builder.AddAttribute(61, "b-62lihhi6k0");
        __builder.OpenElement(62, "input");
        __builder.AddAttribute(63, "type", "text");
        __builder.AddAttribute(64, "class", "form-control disabled");
        __builder.AddAttribute(65, "id", "class");
        // The same PossibleMark is also passed to each student's editor below, so the header and
        // the editors show one limit.
        __builder.AddAttribute(66, "value", currentWork.PossibleMark);
        __builder.AddAttribute(67, "disabled");
        __builder.AddAttribute(68, "b-62lihhi6k0");
        __builder.CloseElement();
        __builder.AddMarkupContent(69, "\r\n            ");
        __builder.AddMarkupContent(70, "<label b-62lihhi6k0>Possible Mark</label>");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        // The form appears only when marks has at least one row; marks stays empty when the lookup
        // of students without marks returned null or returned no students, and the notice in the
        // else branch is shown instead.
        if (marks.Any())
        {
            // EditForm validates currentWork as its model and calls AddAll only when validation
            // passes; FormName and Enhance name the form and turn on enhanced form posting.
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(71);
            __builder.AddComponentParameter(72, "FormName", "form");
            __builder.AddComponentParameter(73, "Enhance", true);
            __builder.AddComponentParameter(74, "Model", currentWork);
            __builder.AddComponentParameter(75, "OnValidSubmit", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.EditContext>(this, AddAll));
            __builder.AddAttribute(76, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder2) => {
                __builder2.AddMarkupContent(77, "<div class=\"text-center m-1\" b-62lihhi6k0><button type=\"submit\" class=\"btn btn-primary\" b-62lihhi6k0>\r\n                Save\r\n            </button></div>");
                // One row per LocalBulkMark, in the order the other part of this class sorted
                // them, by student full name.
                foreach (var x in marks)
                {
                    __builder2.OpenElement(78, "div");
                    __builder2.AddAttribute(79, "class", "row subject-row");
                    __builder2.AddAttribute(80, "b-62lihhi6k0");
                    __builder2.OpenElement(81, "div");
                    __builder2.AddAttribute(82, "class", "col-md-7");
                    __builder2.AddAttribute(83, "b-62lihhi6k0");
                    __builder2.AddMarkupContent(84, "<div class=\"report-title\" b-62lihhi6k0>STUDENT</div>\r\n                    ");
                    __builder2.OpenElement(85, "div");
                    __builder2.AddAttribute(86, "class", "report-entry");
                    __builder2.AddAttribute(87, "b-62lihhi6k0");
                    __builder2.AddContent(88, x.Student.FullName);
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(89, "\r\n                ");
                    // The editor gets the row's current Mark and Comment, the student and work
                    // ids, the possible mark and the whole BulkMark, so it has both the values to
                    // show and the object to edit.
                    __builder2.OpenComponent<AddBulkMark>(90);
                    __builder2.AddComponentParameter(91, "Comment", x.BulkMark.Comment);
                    __builder2.AddComponentParameter(92, "Mark", x.BulkMark.Mark);
                    __builder2.AddComponentParameter(93, "StudentId", x.Student.Id);
                    __builder2.AddComponentParameter(94, "PossibleMark", currentWork.PossibleMark);
                    __builder2.AddComponentParameter(95, "WorkId", currentWork.Id);
                    __builder2.AddComponentParameter(96, "BulkMark", x.BulkMark);
                    // The callback stores any BulkMark the editor reports back into x.BulkMark,
                    // which is where AddAll later reads the marks; in C# each foreach pass
                    // captures its own x, so each row's callback updates only its own entry.
                    __builder2.AddComponentParameter(97, "BulkMarkChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<BulkMark>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => x.BulkMark = __value, x.BulkMark)));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
            }
            ));
            __builder.CloseComponent();
        }
        else
        {
            // This notice covers two cases: the lookup failed, or no student in the class still
            // lacks a mark for this work.
            __builder.AddMarkupContent(98, "<div class=\"alert alert-info text-center m-1\" b-62lihhi6k0><p b-62lihhi6k0>No students found, or all marks were entered.</p></div>");
        }
        // The message box reports the outcome of AddAll, with type choosing its style and msg its
        // text.
        __builder.OpenComponent<MessageBox>(99);
        __builder.AddComponentParameter(100, "Title", "Add Marks");
        __builder.AddComponentParameter(101, "Type", type);
        __builder.AddComponentParameter(102, "Visible", msgVisible);
        // A two-way binding on Visible: closing the box sets msgVisible to false, and this ends
        // the wait loop in AddAll.
        __builder.AddComponentParameter(103, "VisibleChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => msgVisible = __value, msgVisible)));
        __builder.AddAttribute(104, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenElement(105, "p");
            __builder2.AddAttribute(106, "b-62lihhi6k0");
            __builder2.AddContent(107, msg);
            __builder2.CloseElement();
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(108, "\r\n");
        // The overlay shows while busy is true; busy starts true and is cleared once the first
        // load finishes.
        __builder.OpenComponent<Busy>(109);
        __builder.AddComponentParameter(110, "Visible", busy);
        __builder.CloseComponent();
    }
}
