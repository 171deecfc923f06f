/*
 * A Blazor page that lists the students of one class who have no remark yet for one exam. Each
 * student's behaviour notes sit beside an editable remark form, and all filled-in remarks are
 * saved in one bulk call. OnParametersSetAsync loads the class and the exam, then GetNotes builds
 * the items list that BuildRenderTree reads. Each Scaffolder writes its edited ExamCommentPost
 * back into its Item. AddAll posts the non-empty remarks, shows the result in a message box, waits
 * until the box is closed, and then navigates away.
 */
using AlrivelComponents.Components;
using AlrivelComponents.Scaffolding;
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.PostDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace TeacherPortal.Pages.Exams.Comments
{
    /// <summary>
    /// The examId segment must parse as a long; formid is taken as any string and bound to FormId.
    /// </summary>
    [Route("/exams/bulk-teacher-remarks/{examId:long}/{formid}")]
    public class BulkTeacherRemarks : ComponentBase
    {
        [Inject]
        private NavigationManager mgr { get; set; }

        [Inject]
        private ClientNote behaviour { get; set; }

        [Inject]
        private ClientStudent std { get; set; }

        [Inject]
        private ClientExam xam { get; set; }

        [Inject]
        private ClientForm form { get; set; }

        [Inject]
        private ClientExamComment com { get; set; }

        [Inject]
        private AlrivelSchooling.Dtos.State State { get; set; }

        private Form klass = new Form();
        private Exam exam = new Exam();
        private bool busy;
        /// <summary>
        /// Passed to every Scaffolder as IgnoredProperties. StudentId and ExamId on each remark are
        /// filled in by GetNotes rather than typed by the user.
        /// </summary>
        private List<string> ignored = new List<string>()
        {"Id", "StudentId", "ExamId", "Subject", "Type", "Exam", "Student"};
        /// <summary>
        /// Holds one entry per student who still needs a remark. GetNotes rebuilds it, and both the
        /// markup and AddAll read it.
        /// </summary>
        private List<Item> items = new List<Item>();
        /// <summary>
        /// The message box fields are set by AddAll, and msgVisible is set back to false through
        /// the box's VisibleChanged callback.
        /// </summary>
        private MessageBox.MessageType type;
        private string msg;
        private bool msgVisible;


        [Parameter]
        public long ExamId { get; set; }

        [Parameter]
        public string FormId { get; set; }

        /// <summary>
        /// Inside the loop below, each student reuses the same sequence numbers. Rendered rows are
        /// therefore matched by their position in items.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Bulk Teacher's Remarks")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");
            builder.AddMarkupContent(4, "<h3>Bulk Teacher's Remarks</h3>\r\n<hr>\r\n");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-md-6");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "form-floating");
            builder.OpenElement(11, "input");
            builder.AddAttribute(12, "type", "text");
            builder.AddAttribute(13, "class", "form-control");
            builder.AddAttribute(14, "id", "class");
            builder.AddAttribute(15, "value", klass?.Name);
            builder.AddAttribute(16, "disabled");
            builder.CloseElement();
            builder.AddMarkupContent(17, "\r\n            ");
            builder.AddMarkupContent(18, "<label>Class</label>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(19, "\r\n    ");

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "col-md-6");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "form-floating");
            builder.OpenElement(24, "input");
            builder.AddAttribute(25, "type", "text");
            builder.AddAttribute(26, "class", "form-control disabled");
            builder.AddAttribute(27, "id", "class");
            builder.AddAttribute(28, "value", exam?.Description);
            builder.AddAttribute(29, "disabled");
            builder.CloseElement();
            builder.AddMarkupContent(30, "\r\n            ");
            builder.AddMarkupContent(31, "<label>Exam</label>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // The form appears only when items has entries. If the exam failed to load, GetNotes
            // leaves items empty, so the form is never given a null exam as its Model.
            if (items.Any())
            {
                builder.OpenComponent<EditForm>(32);
                builder.AddComponentParameter(33, "FormName", "form");
                builder.AddComponentParameter(34, "Enhance", true);
                // The exam object only serves as the form model. The remark text is held in items,
                // not in exam.
                builder.AddComponentParameter(35, "Model", exam);
                // AddAll returns void, so the callback does not await it. AddAll calls
                // StateHasChanged itself to show its progress and result.
                builder.AddComponentParameter(36, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, AddAll));
                builder.AddAttribute(37, "ChildContent", (RenderFragment<EditContext>)(context => content =>
                {
                    content.AddMarkupContent(38, "<div class=\"text-center m-1\"><button type=\"submit\" class=\"btn btn-primary\">\r\n                Save\r\n            </button></div>");
                    foreach (var x in items)
                    {
                        content.OpenElement(39, "div");
                        content.AddAttribute(40, "class", "bg-light rounded-1 m-1");

                        content.OpenElement(41, "div");
                        content.AddAttribute(42, "class", "row");
                        content.OpenElement(43, "div");
                        content.AddAttribute(44, "class", "col-md-12 fw-bold");
                        content.AddContent(45, x.Student.FullName);
                        content.CloseElement();
                        content.CloseElement();
                        content.AddMarkupContent(46, "\r\n                ");

                        content.OpenElement(47, "div");
                        content.AddAttribute(48, "class", "row");

                        content.OpenElement(49, "div");
                        content.AddAttribute(50, "class", "col-md-6");
                        // When a student has no notes, this column is left empty, which keeps the
                        // remark editor in the right half of the row.
                        if (x.BehaviourNotes != null && x.BehaviourNotes.Any())
                        {
                            content.OpenElement(51, "div");
                            content.AddAttribute(52, "class", "p-2");
                            content.AddMarkupContent(53, "<h5>Behaviour Notes</h5>\r\n                                ");
                            content.OpenElement(54, "ul");
                            foreach (var note in x.BehaviourNotes)
                            {
                                // Notes of type Bad are shown in red, and every other note type is
                                // shown in green.
                                if (note.Type == TypeOfNote.Bad)
                                {
                                    content.OpenElement(55, "li");
                                    content.OpenElement(56, "span");
                                    content.AddAttribute(57, "class", "text-danger");
                                    content.AddContent(58, note.Note);
                                    content.CloseElement();
                                    content.CloseElement();
                                }
                                else
                                {
                                    content.OpenElement(59, "li");
                                    content.OpenElement(60, "span");
                                    content.AddAttribute(61, "class", "text-success");
                                    content.AddContent(62, note.Note);
                                    content.CloseElement();
                                    content.CloseElement();
                                }
                            }
                            content.CloseElement();
                            content.CloseElement();
                        }
                        content.CloseElement();
                        content.AddMarkupContent(63, "\r\n                    ");

                        content.OpenElement(64, "div");
                        content.AddAttribute(65, "class", "col-md-6 p-2");
                        content.OpenComponent<Scaffolder<ExamCommentPost>>(66);
                        content.AddComponentParameter(67, "IgnoredProperties", ignored);
                        content.AddComponentParameter(68, "CssClass", "col-md-12");
                        // The ExamCommentPost built in GetNotes is the starting value. The
                        // callback below replaces the Item's Comment with the edited value, and
                        // that replaced value is what AddAll reads.
                        content.AddComponentParameter(69, "InputValue", x.Comment);
                        content.AddComponentParameter(70, "InputValueChanged", EventCallback.Factory.Create<ExamCommentPost>(this, (ExamCommentPost value) => { x.Comment = value; }));
                        content.CloseComponent();
                        content.CloseElement();

                        content.CloseElement();

                        content.CloseElement();
                    }
                }));
                builder.CloseComponent();
            }
            else
            {
                // This message also shows when the student list or the exam could not be loaded.
                builder.AddMarkupContent(71, "<div class=\"alert alert-info text-center m-1\"><p>No students found, or all remarks were entered.</p></div>");
            }

            builder.OpenComponent<MessageBox>(72);
            builder.AddComponentParameter(73, "Title", "Add Bulk Remarks");
            builder.AddComponentParameter(74, "Type", type);
            builder.AddComponentParameter(75, "Visible", msgVisible);
            // Closing the box sets msgVisible to false, which ends the waiting loop in AddAll.
            builder.AddComponentParameter(76, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { msgVisible = value; }));
            builder.AddAttribute(77, "ChildContent", (RenderFragment)(body =>
            {
                body.OpenElement(78, "p");
                body.AddContent(79, msg);
                body.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(80, "\r\n");

            builder.OpenComponent<Busy>(81);
            builder.AddComponentParameter(82, "Visible", busy);
            builder.CloseComponent();
        }

        /// <summary>
        /// This runs whenever the route parameters are set. The exam must be loaded before GetNotes
        /// runs, because GetNotes skips building the list when exam is null.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // Gets the forms for State.Id and keeps the one whose Id equals FormId. If none
            // matches, klass becomes null.
            klass = (await form.GetLocalFormsAsync(State.Id)).FirstOrDefault(x => x.Id == FormId);
            exam = await xam.GetExamAsync(ExamId);
            await GetNotes();
        }

        private async Task GetNotes()
        {
            // Shows the Busy overlay before the slower loading calls begin.
            busy = true;
            StateHasChanged();
            // Clearing the list here stops rows from earlier parameters from staying on screen if
            // the load returns nothing.
            items = new List<Item>();
            var students = await std.GetStudentsByFormAsync(FormId);
            var comments = await com.GetExamCommentsAsync(FormId, ExamId);
            if (students != null && exam != null)
            {
                // Sorting by FullName fixes the order in which rows are shown.
                students = students.OrderBy(x => x.FullName);
                foreach (var x in students)
                {
                    // Takes the first comment recorded for this student. If comments is null, c is
                    // null too.
                    var c = comments?.Where(y => y?.StudentId == x?.Id)?.FirstOrDefault();
                    // A student with no comment, or with a comment whose text is empty, gets a
                    // row. For example, a stored comment of "" still produces a row, while a
                    // stored comment of "Good work" skips the student.
                    if (string.IsNullOrEmpty(c?.Comment))
                    {
                        // The new remark carries only ExamId and StudentId. It is converted to
                        // ExamCommentPost by an explicit cast.
                        ExamComment add = new ExamComment
                        {
                            ExamId = ExamId,
                            StudentId = x.Id
                        };
                        // Behaviour notes are fetched with one awaited call per listed student,
                        // one student after another.
                        items.Add(new Item
                        {
                            Student = (Student)x,
                            Comment = (ExamCommentPost)add,
                            BehaviourNotes = await behaviour.GetStudentNotesAsync(x.Id, ExamId)
                        });
                    }
                }
            }
            // Hides the overlay and renders the rebuilt list.
            busy = false;
            StateHasChanged();
        }

        /// <summary>
        /// Gathers the remarks that have text, sends them together, reports the outcome, and leaves
        /// the page once the report has been closed.
        /// </summary>
        private async void AddAll()
        {
            busy = true;
            StateHasChanged();
            List<ExamCommentPost> list = new List<ExamCommentPost>();
            foreach (var x in items)
            {
                // Rows left blank are skipped. For example, with three rows and only one typed,
                // the list holds one remark. If none are typed, an empty list is still sent.
                if (x.Comment is not null && !string.IsNullOrEmpty(x.Comment.Comment))
                {
                    list.Add(x.Comment);
                }
            }
            var res = await com.AddBulkAsync(list);
            // On failure, the message returned by the call is shown as the error text.
            if (res.IsSuccess)
            {
                type = MessageBox.MessageType.Information;
                msg = "Remarks successfully added.";
            }
            else
            {
                type = MessageBox.MessageType.Error;
                msg = res.Message;
            }
            busy = false;
            msgVisible = true;
            StateHasChanged();

            // Checks every millisecond until the user closes the message box through
            // VisibleChanged. This holds the page open after both success and failure.
            while (msgVisible)
            {
                await Task.Delay(1);
            }
            // Navigates within the app without a full page reload, whether or not the save
            // succeeded.
            mgr.NavigateTo("/exams/class-teacher-comments", forceLoad: false);
            StateHasChanged();
        }

        /// <summary>
        /// Pairs a student with that student's editable remark and the behaviour notes recorded for
        /// the exam.
        /// </summary>
        class Item
        {
            public Student Student { get; set; }
            public ExamCommentPost Comment { get; set; }
            public IEnumerable<AlrivelSchooling.ResultDtos.BehaviourNoteResult> BehaviourNotes { get; set; }
        }
    }
}
