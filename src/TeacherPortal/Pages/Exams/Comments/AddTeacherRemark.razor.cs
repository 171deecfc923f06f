/*
 * Shows a popup where a teacher picks an exam, a class and a student, reads that student's good
 * and bad behaviour notes for the chosen exam, and posts a remark through the injected
 * exam-comment repository. The exam and class lists load whenever parameters are set. Choosing a
 * class loads its students, and choosing a student or an exam tries to load notes, which happens
 * only once both are set. The Submit button calls Add, which stamps the chosen student and exam
 * onto the remark model. Success opens a success box, while a failure shows the returned message
 * under the button.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.ResultDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using static AlrivelComponents.Components.MessageBox;

namespace TeacherPortal.Pages.Exams.Comments
{
    public class AddTeacherRemark : ComponentBase
    {
        /// <summary>
        /// Gets and sets a property that indicates to the user
        /// if the form can be visible.
        /// </summary>
        [Parameter]
        public bool Visible { get; set; } = false;

        /// <summary>
        /// Gets and sets a property that holds the current user
        /// information.
        /// </summary>
        [Inject]
        private AlrivelSchooling.Dtos.State? State { get; set; }
        
        /// <summary>
        /// Repositories used by the handlers below: notes for GetNotes, comments for Add, exams and
        /// forms for the lists loaded in OnParametersSetAsync, and students for GetStudents.
        /// </summary>
        [Inject]
        private MercuryClient.Repos.ClientNote? behaviour { get; set; }
        
        [Inject]
        private MercuryClient.Repos.ClientExamComment? com { get; set; }
        
        [Inject]
        private MercuryClient.Repos.ClientExam? xam { get; set; }
        
        [Inject]
        private MercuryClient.Repos.ClientStudent? std { get; set; }
        
        [Inject]
        private MercuryClient.Repos.ClientForm? form { get; set; }

        /// <summary>
        /// Remark model given to the EditForm. Only Comment is bound to an input; StudentId and
        /// ExamId are filled in from the selections inside Add.
        /// </summary>
        private AlrivelSchooling.PostDtos.ExamCommentPost note = new();
        private IEnumerable<Form>? classForms;
        private IEnumerable<StudentDto>? students;
        private IEnumerable<Exam>? exams;

        /// <summary>
        /// Null until GetNotes has loaded notes for a student and exam pair. While it is null,
        /// neither note list is rendered.
        /// </summary>
        private IEnumerable<BehaviourNoteResult>? behaviourNotes;
        /// <summary>
        /// Failure message from the last Add, shown in red under the Submit button and cleared on
        /// success.
        /// </summary>
        private string msg = string.Empty;

        /// <summary>
        /// Drives the success box. It is separate from the Visible parameter, which controls the
        /// popup itself.
        /// </summary>
        private bool visible = false;

        /// <summary>
        /// Selection state read by GetNotes and Add. A value of 0 or an empty string means nothing
        /// is chosen, and both must be set before notes load or a remark is sent.
        /// </summary>
        private long examId = 0;
        private string studentId = string.Empty;

        /// <summary>
        /// The success box always shows fixed success text and type, because failures are shown
        /// inline in the form instead.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PopContainer>(0);
            builder.AddComponentParameter(1, "Title", "Add Remark");
            builder.AddComponentParameter(2, "Visible", Visible);
            builder.AddComponentParameter(3, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => Visible = value));
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)BuildForm);
            builder.CloseComponent();

            builder.OpenComponent<MessageBox>(5);
            builder.AddComponentParameter(6, "Type", MessageType.Success);
            builder.AddComponentParameter(7, "Title", "Success");
            builder.AddComponentParameter(8, "Visible", visible);
            builder.AddComponentParameter(9, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => visible = value));
            builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(0, "<p>The remark has been added successfully into the system.</p>")));
            builder.CloseComponent();
        }

        private void BuildForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddComponentParameter(1, "FormName", "form");
            builder.AddComponentParameter(2, "Enhance", true);
            builder.AddAttribute(3, "class", "container");
            builder.AddComponentParameter(4, "Model", note);
            // No submit handler is given to the form. Saving is driven by the Submit button's
            // onclick, which calls Add.
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment<EditContext>)(context => BuildFields));
            builder.CloseComponent();
        }

        private void BuildFields(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-6");

            // Both filters stay null until notes exist, so neither section renders. Once notes are
            // loaded, both sections render even when a count is 0. Example: three notes, two Good
            // and one Bad, give the summaries "2 Good Notes" and "1 Bad Notes". The filters are
            // lazy, so Count and the foreach each enumerate behaviourNotes again.
            var goodNotes = behaviourNotes?.Where(x => x.Type == TypeOfNote.Good);
            var badNotes = behaviourNotes?.Where(x => x.Type == TypeOfNote.Bad);

            if (goodNotes != null)
            {
                builder.OpenElement(4, "details");
                builder.AddAttribute(5, "open");
                builder.OpenElement(6, "summary");
                builder.AddContent(7, goodNotes.Count());
                builder.AddContent(8, " Good Notes");
                builder.CloseElement();
                builder.OpenElement(9, "ol");
                builder.AddAttribute(10, "class", "m-0 alert alert-success");
                // Every list item in the loop reuses sequence numbers 11 and 12. Without keys, the
                // renderer matches items by their position.
                foreach (var item in goodNotes)
                {
                    builder.OpenElement(11, "li");
                    builder.AddContent(12, item.Note);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            if (badNotes != null)
            {
                builder.OpenElement(13, "details");
                builder.AddAttribute(14, "open");
                builder.OpenElement(15, "summary");
                builder.AddContent(16, badNotes.Count());
                builder.AddContent(17, " Bad Notes");
                builder.CloseElement();
                builder.OpenElement(18, "ol");
                builder.AddAttribute(19, "class", "m-0 alert alert-danger");
                foreach (var item in badNotes)
                {
                    builder.OpenElement(20, "li");
                    builder.AddContent(21, item.Note);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col-md-6");

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "form-floating");
            builder.OpenElement(26, "select");
            builder.AddAttribute(27, "id", "form");
            builder.AddAttribute(28, "class", "form-select");
            // Changing the exam calls GetExam, which parses the option value into examId. The
            // blank first option maps to 0.
            builder.AddAttribute(29, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, GetExam));
            builder.AddAttribute(30, "placeholder", "Exam");
            builder.OpenElement(31, "option");
            builder.AddAttribute(32, "value");
            builder.AddContent(33, "Select exam");
            builder.CloseElement();
            if (exams != null)
            {
                foreach (var exam in exams)
                {
                    builder.OpenElement(34, "option");
                    builder.AddAttribute(35, "value", exam.Id);
                    builder.AddContent(36, exam.Description);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.AddMarkupContent(37, "<label for=\"form\">Exam</label>");
            builder.CloseElement();

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "form-floating");
            builder.OpenElement(40, "select");
            builder.AddAttribute(41, "id", "form");
            builder.AddAttribute(42, "class", "form-select");
            // Picking a class only reloads the student list; the notes on screen are left as they
            // are.
            builder.AddAttribute(43, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, GetStudents));
            builder.AddAttribute(44, "placeholder", "Class");
            builder.OpenElement(45, "option");
            builder.AddAttribute(46, "value");
            builder.AddContent(47, "Select a class");
            builder.CloseElement();
            if (classForms != null)
            {
                foreach (var classForm in classForms)
                {
                    builder.OpenElement(48, "option");
                    builder.AddAttribute(49, "value", classForm.Id);
                    builder.AddContent(50, classForm.Name);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.AddMarkupContent(51, "<label for=\"form\">Class</label>");
            builder.CloseElement();

            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "form-floating");
            builder.OpenElement(54, "select");
            builder.AddAttribute(55, "id", "form");
            builder.AddAttribute(56, "class", "form-select");
            // Picking a student stores its id and tries to reload the notes for the current exam.
            builder.AddAttribute(57, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, GetLearner));
            builder.AddAttribute(58, "placeholder", "Student");
            builder.OpenElement(59, "option");
            builder.AddAttribute(60, "value");
            builder.AddContent(61, "Select a student");
            builder.CloseElement();
            if (students != null)
            {
                foreach (var student in students)
                {
                    builder.OpenElement(62, "option");
                    builder.AddAttribute(63, "value", student.Id);
                    builder.AddContent(64, student.FullName);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.AddMarkupContent(65, "<label for=\"form\">Student</label>");
            builder.CloseElement();

            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "row");

            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "form-floating");
            builder.OpenElement(70, "input");
            builder.AddAttribute(71, "type", "text");
            builder.AddAttribute(72, "id", "note");
            builder.AddAttribute(73, "class", "form-control");
            builder.AddAttribute(74, "placeholder", "Comment");
            // Bound both ways to note.Comment, with the typed text written back when the input
            // commits its change.
            builder.AddAttribute(75, "value", BindConverter.FormatValue(note.Comment));
            builder.AddAttribute(76, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => note.Comment = value, note.Comment));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(77, "<label for=\"acc\">Comment</label>");
            builder.CloseElement();

            builder.OpenElement(78, "div");
            builder.OpenElement(79, "input");
            builder.AddAttribute(80, "type", "submit");
            builder.AddAttribute(81, "value", "Submit");
            // Add runs on click. Unless both a student and an exam are chosen, it does nothing but
            // re-render.
            builder.AddAttribute(82, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Add));
            builder.AddAttribute(83, "class", "btn btn-primary");
            builder.CloseElement();
            builder.OpenElement(84, "p");
            builder.AddAttribute(85, "class", "text-danger");
            builder.AddContent(86, msg);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs on each parameter update, so both lists are fetched again whenever the parent
        /// passes parameters. Forms are requested for the Id of the injected State.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            classForms = await form.GetLocalFormsAsync(State.Id);
            exams = await xam.GetWipExamsAsync();
        }

        /// <summary>
        /// A blank selection leaves the current student list in place. Choosing a real class clears
        /// the chosen student id before loading that class's students. Add and GetNotes then stop
        /// using a student from the earlier class until a new one is picked, while any notes
        /// already shown stay on screen.
        /// </summary>
        private async void GetStudents(ChangeEventArgs e)
        {
            var value = e?.Value?.ToString();
            if (!string.IsNullOrEmpty(value))
            {
                studentId = string.Empty;
                students = await std.GetStudentsByFormAsync(value);
            }

            StateHasChanged();
        }

        private async void GetLearner(ChangeEventArgs e)
        {
            // The chosen id is stored even when it is blank, which turns off note loading and Add
            // until a student is picked again.
            studentId = e?.Value?.ToString();
            await GetNotes();
            StateHasChanged();
        }

        /// <summary>
        /// Example: the option value "42" sets examId to 42, while the blank option sets 0, which
        /// stops GetNotes and Add from using any exam. Notes load only if a student is also chosen.
        /// </summary>
        private async void GetExam(ChangeEventArgs e)
        {
            var value = e?.Value?.ToString();
            examId = string.IsNullOrEmpty(value) ? 0 : long.Parse(value);

            await GetNotes();
            StateHasChanged();
        }

        private async Task GetNotes()
        {
            // Leaves behaviourNotes unchanged when either choice is missing, so previously loaded
            // notes stay visible.
            if (!string.IsNullOrEmpty(studentId) && examId > 0)
                behaviourNotes = await behaviour.GetStudentNotesAsync(studentId, examId);
        }

        /// <summary>
        /// Writes the current selections into the model before posting, so the server receives
        /// whichever exam and student are chosen at click time.
        /// </summary>
        private async void Add()
        {

            if (!string.IsNullOrEmpty(studentId) && examId > 0)
            {
                note.StudentId = studentId;
                note.ExamId = examId;
                var x = await com.AddAsync(this.note);

                if (x.IsSuccess)
                {
                    // Replacing the model with a copy keeps the comment, student and exam values.
                    // Because EditForm then receives a new Model instance, it builds a fresh
                    // EditContext on the next render.
                    note = new ExamCommentPost
                    {
                        Comment = note.Comment,
                        StudentId = note.StudentId,
                        ExamId = note.ExamId

                    };

                    msg = string.Empty;
                    visible = true;

                }
                else
                {
                    msg = x.Message;
                }
            }

            // Needed because this async void handler finishes after its awaits, later than the
            // automatic render that follows the click event.
            StateHasChanged();
        }
    }
}
