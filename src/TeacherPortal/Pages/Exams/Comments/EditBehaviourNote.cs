/*
 * Shows a popup form for editing one behaviour note. When parameters are set, it fetches the note
 * by Id, copies it into an editable post object and keeps the note's student for display. The form
 * binds the type select and the note text to that object. Clicking Submit sends the object through
 * the injected note client. Success swaps in a fresh copy and opens a success message box, while a
 * failed result or an exception shows its message in red under the button. The popup and the
 * message box each have their own visibility flag, updated through their VisibleChanged callbacks.
 */
using System.Linq.Expressions;
using AlrivelComponents.Components;
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.PostDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TeacherPortal.Pages.Exams.Comments
{
    public class EditBehaviourNote : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Two-way binding of the popup's visibility: when the popup reports a change, the
            // callback writes it into the Visible parameter, and the next render passes that value
            // back in.
            builder.OpenComponent<PopContainer>(0);
            builder.AddComponentParameter(1, "Title", "Edit Behaviour Note");
            builder.AddComponentParameter(2, "Visible", Visible);
            builder.AddComponentParameter(3, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { Visible = value; }));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderForm);
            builder.CloseComponent();

            // The success box is driven by the private visible field, not the Visible parameter,
            // so it opens only when Save sets that field after a successful edit.
            builder.OpenComponent<MessageBox>(5);
            builder.AddComponentParameter(6, "Type", MessageBox.MessageType.Success);
            builder.AddComponentParameter(7, "Title", "Success");
            builder.AddComponentParameter(8, "Visible", visible);
            builder.AddComponentParameter(9, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { visible = value; }));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(0, "<p>The behaviour note has been successfully edited.</p>");
            }));
            builder.CloseComponent();
        }

        private void RenderForm(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            builder.OpenComponent<EditForm>(2);
            builder.AddComponentParameter(3, "FormName", "form");
            builder.AddComponentParameter(4, "Enhance", true);
            builder.AddComponentParameter(5, "class", "row g-1");
            // Model is the note object; when Save replaces note with a new instance, EditForm sees
            // a different Model and builds a new EditContext on the next render.
            builder.AddComponentParameter(6, "Model", note);
            // The EditContext argument is ignored; every field reads and writes note directly.
            builder.AddAttribute(7, "ChildContent", (RenderFragment<EditContext>)(context => RenderFields));
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void RenderFields(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-6");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "form-floating");
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "type", "text");
            builder.AddAttribute(6, "id", "note");
            builder.AddAttribute(7, "class", "form-control");
            // Display only: the name comes from learner, which OnParametersSetAsync fills, and
            // this disabled input is not bound to note.
            builder.AddAttribute(8, "value", learner.FullName);
            builder.AddAttribute(9, "placeholder", "Note");
            builder.AddAttribute(10, "disabled");
            builder.CloseElement();
            builder.AddMarkupContent(11, "<label for=\"acc\">Student</label>");
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "form-floating");
            builder.OpenComponent<InputSelect<TypeOfNote>>(14);
            builder.AddAttribute(15, "type", "text");
            builder.AddAttribute(16, "id", "att");
            builder.AddAttribute(17, "class", "form-select");
            builder.AddAttribute(18, "placeholder", "Attendance");
            builder.AddComponentParameter(19, "Value", note.Type);
            builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<TypeOfNote>(this, value => { note.Type = value; }));
            // InputSelect requires ValueExpression to identify the bound field and throws during
            // initialisation without it.
            builder.AddComponentParameter(21, "ValueExpression", (Expression<Func<TypeOfNote>>)(() => note.Type));
            builder.AddAttribute(22, "ChildContent", (RenderFragment)RenderNoteTypes);
            builder.CloseComponent();
            builder.AddMarkupContent(23, "<label for=\"form\">Type</label>");
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "col-md-6");

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "form-floating");
            builder.OpenElement(28, "input");
            builder.AddAttribute(29, "type", "text");
            builder.AddAttribute(30, "id", "note");
            builder.AddAttribute(31, "class", "form-control");
            builder.AddAttribute(32, "placeholder", "Note");
            // Bound on the change event, so note.Note updates when the input loses focus or Enter
            // is pressed, not on every keystroke.
            builder.AddAttribute(33, "value", BindConverter.FormatValue(note.Note));
            builder.AddAttribute(34, "onchange", EventCallback.Factory.CreateBinder(this, value => { note.Note = value; }, note.Note));
            // Marks value as the attribute the binder updates, so rerendering keeps the browser's
            // text in step with note.Note.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(35, "<label for=\"acc\">Note</label>");
            builder.CloseElement();

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "m-2");
            builder.OpenElement(38, "input");
            builder.AddAttribute(39, "type", "submit");
            builder.AddAttribute(40, "value", "Submit");
            // Save is wired to the button click, not to the EditForm's submit callbacks, so no
            // form validation decides whether it runs.
            builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(42, "class", "btn btn-primary");
            builder.CloseElement();
            builder.OpenElement(43, "p");
            builder.AddAttribute(44, "class", "text-danger");
            // Shows the last error; Save clears it on success.
            builder.AddContent(45, msg);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void RenderNoteTypes(RenderTreeBuilder builder)
        {
            // The first option has an empty value and acts as a prompt; one option per TypeOfNote
            // value follows.
            builder.AddMarkupContent(0, "<option value>Select note type</option>");
            foreach (var type in Enum.GetValues<TypeOfNote>())
            {
                // The same sequence numbers are reused on every pass of the loop; they must be
                // fixed literals rather than counters for Blazor's diffing to match elements.
                builder.OpenElement(1, "option");
                builder.AddAttribute(2, "value", type);
                builder.AddContent(3, type.ToString());
                builder.CloseElement();
            }
        }

        [Inject]
        ClientNote bNote { get; set; } = null!;
        [Inject]
        ClientExam xam { get; set; } = null!;
        [Inject]
        ClientStudent std { get; set; } = null!;
        [Parameter]
        public long Id { get; set; }
        [Parameter]
        public bool Visible { get; set; }
        BehaviourNotePost note = new();
        Student learner = new();
        IEnumerable<Exam> exams = null!;
        string msg = string.Empty;
        bool visible = false;
        /// <summary>
        /// Runs on first render and again whenever new parameters arrive, so the note is fetched
        /// again each time and unsaved edits in note are replaced. When the fetch returns null,
        /// note and learner keep their previous values.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            exams = await xam.GetWipExamsAsync();
            var result = await bNote.GetBehaviourNoteAsync(Id);
            if (result != null)
            {
                // result.Student must be non-null here, since both StudentId and learner are taken
                // from it.
                note = new BehaviourNotePost
                    {
                        Id = result.Id,
                        Note = result.Note,
                        ExamId = result.ExamId,
                        StudentId = result.Student.Id,
                        Type = result.Type
                    };
                learner = result.Student;
            }
        }
        /// <summary>
        /// async void, so it can serve as a plain click handler. The EventCallback re-renders as
        /// soon as the synchronous part returns, before the awaited edit finishes, so the
        /// StateHasChanged at the end is what shows the outcome.
        /// </summary>
        async void Save()
        {
            try
            {
                var result = await bNote.EditAsync(note);
                if (result.IsSuccess)
                {
                    // On success, note becomes a new copy holding the same values, which gives
                    // EditForm a new Model reference.
                    note = new BehaviourNotePost
                        {
                            Id = note.Id,
                            Note = note.Note,
                            ExamId = note.ExamId,
                            StudentId = note.StudentId,
                            Type = note.Type
                        };
                    msg = string.Empty;
                    visible = true;
                }
                else
                {
                    msg = result.Message;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the client are shown in the same red text as a failed result.
                msg = ex.Message;
            }
            StateHasChanged();
        }
    }
}
