/*
 * Renders a popup form that creates a work item for a class and posts it through the injected work
 * client. OnParametersSetAsync runs first and decides the class. It either loads one fixed class
 * from ClassId, which makes the class field a read-only text box, or it loads the teacher's
 * classes for a drop-down. BuildRenderTree wraps RenderForm in Authenticate inside a PopContainer.
 * RenderForm hosts an EditForm bound to newWork, and RenderFields draws the inputs. A valid submit
 * calls Add, which posts the work, then shows a success box or an error line and resets newWork
 * for the next entry.
 */
using AlrivelComponents.Components;
using AlrivelSchooling;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace TeacherPortal.Pages.Works
{
    public class AddWork : ComponentBase
    {
        /// <summary>
        /// Injected state whose Id is passed to GetClassesByTeacherAsync when no ClassId is given,
        /// so it must be filled before the popup gets parameters.
        /// </summary>
        [Inject] private AlrivelSchooling.Dtos.State State { get; set; } = default!;
        /// <summary>
        /// Class client, used only in OnParametersSetAsync, to fetch one class by id or all classes
        /// for the teacher.
        /// </summary>
        [Inject] private ClientClass subject { get; set; } = default!;
        /// <summary>
        /// Work client; Add posts the new work through it.
        /// </summary>
        [Inject] private ClientWork work { get; set; } = default!;
        /// <summary>
        /// When non-empty, the class is fixed: it is loaded by id and shown in a disabled text
        /// input instead of the drop-down.
        /// </summary>
        [Parameter] public string ClassId { get; set; } = string.Empty;
        /// <summary>
        /// Two-way bound with VisibleChanged; it is forwarded to PopContainer and decides whether
        /// the popup is shown.
        /// </summary>
        [Parameter] public bool Visible { get; set; } = default!;
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }

        /// <summary>
        /// The form model that every input writes into. Date starts at today so the date field is
        /// never blank. Add replaces the whole object after each successful post, so EditForm then
        /// receives a new Model.
        /// </summary>
        private WorkPost newWork = new()
        {
            Date = DateTime.Today
        };

        private WorkResult workResult = new();
        /// <summary>
        /// Error text shown in red under the submit button; Add sets it on failure and clears it on
        /// success.
        /// </summary>
        private string msg = string.Empty;
        /// <summary>
        /// Starts as a placeholder with empty nested Form and Subject. It is replaced in
        /// OnParametersSetAsync when ClassId is set and can become null there, which is why its
        /// Name is read with ?.
        /// </summary>
        private ClassResult? klass = new()
        {
            Form = new()
            {
                Description = ""
            },
            Subject = new()
            {
                Name = ""
            }
        };

        /// <summary>
        /// Controls the success MessageBox only; it is separate from the Visible parameter that
        /// controls the popup.
        /// </summary>
        private bool visible = false;
        /// <summary>
        /// True once a fixed ClassId has been handled; it switches the class field from drop-down
        /// to read-only text.
        /// </summary>
        private bool disabled = false;
        /// <summary>
        /// Stays null until the teacher's classes are loaded; until then the drop-down shows only
        /// its placeholder option.
        /// </summary>
        private IEnumerable<ClassResult>? classes;

        /// <summary>
        /// Hand-written render tree; each sequence number must stay constant for its position so
        /// the diffing can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PopContainer>(0);
            builder.AddComponentParameter(1, "Title", "Add Work");
            builder.AddComponentParameter(2, "Visible", Visible);
            // Visible is assigned before the parent is notified, so the popup's own next render
            // already uses the closed state even if the parent does not re-render.
            builder.AddComponentParameter(3, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => VisibleChanged.InvokeAsync(Visible = value)));
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<Authenticate>(0);
                // Only the form is wrapped in Authenticate; the success box below sits outside
                // that wrapper.
                content.AddComponentParameter(1, "ChildContent", (RenderFragment)RenderForm);
                content.CloseComponent();

                content.OpenComponent<MessageBox>(2);
                content.AddComponentParameter(3, "Type", MessageBox.MessageType.Success);
                content.AddComponentParameter(4, "Title", "Success");
                content.AddComponentParameter(5, "Visible", visible);
                // Closing the success box writes false back into the field, so it stays closed on
                // later renders until Add sets it again.
                content.AddComponentParameter(6, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => visible = value));
                content.AddComponentParameter(7, "ChildContent", (RenderFragment)(message =>
                    message.AddMarkupContent(0, "<p>The work has been successfully added.</p>")));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderForm(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");

            builder.OpenComponent<EditForm>(4);
            builder.AddComponentParameter(5, "FormName", "form");
            builder.AddComponentParameter(6, "Enhance", true);
            builder.AddComponentParameter(7, "class", "col-md-12");
            builder.AddComponentParameter(8, "Model", newWork);
            // The EditContext argument is ignored; every field is drawn by RenderFields, which
            // binds directly to newWork.
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment<EditContext>)(context => RenderFields));
            // Add runs only after EditForm's validation succeeds, so browser-side checks such as
            // required and min must also pass before the post.
            builder.AddComponentParameter(10, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Add));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderFields(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");

            // Left column: class, date, topic, possible mark
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-6");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "form-floating m-2");
            // With a fixed class, a disabled input only displays the class name; newWork.ClassId
            // was already set in OnParametersSetAsync.
            if (disabled)
            {
                builder.OpenElement(6, "input");
                builder.AddAttribute(7, "type", "text");
                builder.AddAttribute(8, "class", "form-control");
                builder.AddAttribute(9, "value", klass?.Name);
                builder.AddAttribute(10, "disabled");
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<InputSelect<string>>(11);
                builder.AddComponentParameter(12, "class", "form-select");
                builder.AddComponentParameter(89, "required", true);
                builder.AddComponentParameter(13, "Value", newWork.ClassId);
                builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => newWork.ClassId = value));
                // InputSelect needs ValueExpression to identify the bound field for its
                // EditContext.
                builder.AddComponentParameter(15, "ValueExpression", (Expression<Func<string>>)(() => newWork.ClassId));
                builder.AddComponentParameter(16, "ChildContent", (RenderFragment)(options =>
                {
                    // The placeholder option has an empty value, so with required set the browser
                    // rejects the form until a real class is chosen.
                    options.AddMarkupContent(0, "<option value>Select a class</option>");
                    if (classes != null)
                    {
                        foreach (var x in classes)
                        {
                            options.OpenElement(1, "option");
                            // Each option's value is the class Id and its text is the class Name;
                            // choosing one writes the Id into newWork.ClassId.
                            options.AddAttribute(2, "value", x.Id);
                            options.AddContent(3, x.Name);
                            options.CloseElement();
                        }
                    }
                }));
                builder.CloseComponent();
            }
            builder.AddMarkupContent(17, "<label for=\"class\">Class</label>");
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "form-floating m-2");
            builder.OpenElement(20, "input");
            builder.AddAttribute(21, "type", "date");
            builder.AddAttribute(22, "id", "date");
            builder.AddAttribute(23, "class", "form-control");
            builder.AddAttribute(24, "placeholder", "Date");
            builder.AddAttribute(25, "required");
            // Formatted as yyyy-MM-dd with the invariant culture because a date input only accepts
            // that format, for example today shown as 2024-03-05 whatever the user's locale.
            builder.AddAttribute(26, "value", BindConverter.FormatValue(newWork.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            // The binder parses the same format back into newWork.Date on change.
            // SetUpdatesAttributeName tells the renderer that this handler updates value, so the
            // field's value is kept in step with what the user typed.
            builder.AddAttribute(27, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime value) => newWork.Date = value, newWork.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(28, "<label for=\"date\">Date</label>");
            builder.CloseElement();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "form-floating m-2");
            builder.OpenElement(31, "input");
            builder.AddAttribute(32, "type", "text");
            builder.AddAttribute(33, "id", "topic");
            builder.AddAttribute(34, "class", "form-control");
            builder.AddAttribute(35, "placeholder", "Topic");
            builder.AddAttribute(36, "required");
            // The browser caps the topic at 25 characters before it is stored in Description.
            builder.AddAttribute(37, "maxlength", "25");
            builder.AddAttribute(38, "value", BindConverter.FormatValue(newWork.Description, (CultureInfo?)null));
            builder.AddAttribute(39, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => newWork.Description = value, newWork.Description, (CultureInfo?)null));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(40, "<label for=\"topic\">Topic</label>");
            builder.CloseElement();

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "form-floating m-2");
            builder.OpenElement(43, "input");
            builder.AddAttribute(44, "type", "number");
            builder.AddAttribute(45, "id", "possible");
            builder.AddAttribute(46, "class", "form-control");
            builder.AddAttribute(47, "min", "1");
            builder.AddAttribute(48, "placeholder", "Date");
            builder.AddAttribute(49, "required");
            // PossibleMark is an int written with the invariant culture; min 1 blocks zero and
            // negatives in the browser.
            builder.AddAttribute(50, "value", BindConverter.FormatValue(newWork.PossibleMark, CultureInfo.InvariantCulture));
            builder.AddAttribute(51, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => newWork.PossibleMark = value, newWork.PossibleMark, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(52, "<label for=\"possible\">Possible Mark</label>");
            builder.CloseElement();

            builder.CloseElement();

            // Right column: type, board, submit
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "col-md-6");

            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "form-floating m-2");
            builder.OpenComponent<InputSelect<WorkType>>(57);
            builder.AddComponentParameter(58, "id", "type");
            builder.AddComponentParameter(59, "class", "form-select");
            builder.AddComponentParameter(60, "placeholder", "Type");
            builder.AddComponentParameter(61, "required", true);
            builder.AddComponentParameter(62, "Value", newWork.Type);
            builder.AddComponentParameter(63, "ValueChanged", EventCallback.Factory.Create<WorkType>(this, (WorkType value) => newWork.Type = value));
            builder.AddComponentParameter(64, "ValueExpression", (Expression<Func<WorkType>>)(() => newWork.Type));
            builder.AddComponentParameter(65, "ChildContent", (RenderFragment)(options =>
            {
                options.AddMarkupContent(0, "<option value>Select type</option>");
                // Lists one option for each value that Enum.GetValues returns for WorkType, with
                // the value's name as its text.
                foreach (var y in Enum.GetValues<WorkType>())
                {
                    options.OpenElement(1, "option");
                    options.AddAttribute(2, "value", y);
                    options.AddContent(3, y.ToString());
                    options.CloseElement();
                }
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(66, "<label for=\"type\">Type</label>");
            builder.CloseElement();

            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "form-floating m-2");
            builder.OpenComponent<InputSelect<ExamBoard>>(69);
            builder.AddComponentParameter(70, "id", "board");
            builder.AddComponentParameter(71, "class", "form-select");
            builder.AddComponentParameter(72, "placeholder", "Board");
            builder.AddComponentParameter(73, "required", true);
            builder.AddComponentParameter(74, "Value", newWork.Board);
            builder.AddComponentParameter(75, "ValueChanged", EventCallback.Factory.Create<ExamBoard>(this, (ExamBoard value) => newWork.Board = value));
            builder.AddComponentParameter(76, "ValueExpression", (Expression<Func<ExamBoard>>)(() => newWork.Board));
            builder.AddComponentParameter(77, "ChildContent", (RenderFragment)(options =>
            {
                options.AddMarkupContent(0, "<option value>Select board</option>");
                // Built the same way as the type list, with one option for each value that
                // Enum.GetValues returns for ExamBoard.
                foreach (var y in Enum.GetValues<ExamBoard>())
                {
                    options.OpenElement(1, "option");
                    options.AddAttribute(2, "value", y);
                    options.AddContent(3, y.ToString());
                    options.CloseElement();
                }
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(78, "<label for=\"board\">Board</label>");
            builder.CloseElement();

            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "m-2");
            builder.OpenElement(81, "input");
            builder.AddAttribute(82, "type", "submit");
            builder.AddAttribute(83, "value", "Submit");
            builder.AddAttribute(85, "class", "btn btn-primary");
            builder.CloseElement();
            builder.OpenElement(86, "p");
            builder.AddAttribute(87, "class", "text-danger");
            // Empty after a success, so the line renders blank; shows the failure text after a
            // failed post.
            builder.AddContent(88, msg);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.CloseElement();
        }

        protected override async Task OnParametersSetAsync()
        {
            // The ClassId parameter chooses between the fixed-class mode and the teacher's list.
            if (!string.IsNullOrEmpty(ClassId))
            {
                // If no class comes back, disabled is still set below, so the read-only field
                // shows nothing and newWork.ClassId keeps its previous value.
                klass = await subject.GetClassAsync(ClassId);
                if (klass != null)
                {
                    newWork.ClassId = klass.Id;
                }
                disabled = true;
            }
            else
            {
                // Loads the drop-down list for the teacher in State.Id, and re-enables the select
                // in case an earlier parameter set had fixed a class.
                classes = await subject.GetClassesByTeacherAsync(State.Id);
                disabled = false;
            }
        }

        /// <summary>
        /// Runs as the EventCallback's Action, so the form re-renders as soon as the first await is
        /// reached, before the post completes. The explicit StateHasChanged at the end is what
        /// shows the result.
        /// </summary>
        private async void Add()
        {
            // The Id is derived from the post's own fields by Work.GenerateWorkId, so it must be
            // set right before sending, after all inputs are final.
            newWork.Id = Work.GenerateWorkId(newWork);
            var response = await work.AddAsync(newWork);
            if (response.IsSuccess)
            {
                visible = true;
                msg = string.Empty;
                // A fresh WorkPost copies every entered field but not Id. The form keeps its
                // values for a similar next entry, and the next submit generates its own Id.
                newWork = new WorkPost()
                {
                    Board = newWork.Board,
                    ClassId = newWork.ClassId,
                    Date = newWork.Date,
                    Description = newWork.Description,
                    PossibleMark = newWork.PossibleMark,
                    Type = newWork.Type
                };
            }
            else
            {
                // The form keeps the entered values on failure, so the user can submit again.
                msg = "Failed to add the work.";
            }
            // Needed because the render that the event triggers has already happened; without it
            // the success box and msg would not update until something else re-renders.
            StateHasChanged();
        }
    }
}
