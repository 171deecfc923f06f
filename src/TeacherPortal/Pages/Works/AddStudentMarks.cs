/*
 * A Blazor page where a teacher enters marks for one student's class work that has not been marked
 * yet. When route parameters are set, GetMarks loads the student, the class's works, the class
 * record and existing marks, then keeps only unmarked works dated on or after the student's
 * joining date, newest first. BuildRenderTree shows the student and class names, and RenderMarks
 * renders one AddBulkMark editor per pending work inside an EditForm. Each editor writes its
 * BulkMark back into the shared marks list. On submit, AddAll posts every entered score in one
 * bulk call, shows the outcome in a MessageBox, and returns to the student's marks page only after
 * a successful save is acknowledged.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Buffers;
using System.Net.Http.Json;

namespace TeacherPortal.Pages.Works
{
    [Route("/work/add-student-marks/{studentid}/{classid}")]
    public class AddStudentMarks : ComponentBase
    {
        /// <summary>
        /// Attached as a bare attribute to every element built in code, matching the same attribute
        /// written inside the literal markup strings, so that styles keyed to it apply to both.
        /// </summary>
        private const string CssScope = "b-d0pfttvxa2";

        [Inject]
        private NavigationManager mgr { get; set; }

        [Inject]
        private ClientStudent student { get; set; }
        [Inject]
        private ClientWork work { get; set; }
        [Inject]
        private ClientClass subject { get; set; }
        [Inject]
        private ClientMark mark { get; set; }

        [Parameter]
        public string StudentId { get; set; }

        [Parameter]
        public string ClassId { get; set; }

        private AlrivelComponents.Components.MessageBox.MessageType type;
        private bool msgVisible;
        private string msg;
        private bool busy;
        /// <summary>
        /// Rows still needing a mark. GetMarks rebuilds this list, RenderMarks reads it, and AddAll
        /// reads it back after each AddBulkMark editor has replaced its row's BulkMark.
        /// </summary>
        private List<LocalBulkMark> marks = new List<LocalBulkMark>();

        /// <summary>
        /// Starts empty so the first render can show blanks before loading finishes. It can become
        /// null if the student lookup returns nothing, which is why rendering reads it with ?.
        /// </summary>
        private StudentDto learner = new StudentDto();
        /// <summary>
        /// Pre-filled with an empty Form and Subject so the first render has non-null nested
        /// objects. AddAll treats a null value here as a failed fetch.
        /// </summary>
        private ClassResult klass = new ClassResult()
        {
            Form = new AlrivelSchooling.Models.Form() { Description = "" },
            Subject = new AlrivelSchooling.Models.Subject() { Name = "" }
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Add Student Marks")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");
            builder.AddMarkupContent(4, "<h3 b-d0pfttvxa2>Add Student Marks</h3>\r\n<hr b-d0pfttvxa2>\r\n");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row");
            builder.AddAttribute(7, CssScope);

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "col-md-6");
            builder.AddAttribute(10, CssScope);
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "form-floating");
            builder.AddAttribute(13, CssScope);
            builder.OpenElement(14, "input");
            builder.AddAttribute(15, "type", "text");
            builder.AddAttribute(16, "class", "form-control disabled");
            builder.AddAttribute(17, "id", "class");
            builder.AddAttribute(18, "value", learner?.FullName);
            builder.AddAttribute(19, "disabled");
            builder.AddAttribute(20, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(21, "\r\n            ");
            builder.AddMarkupContent(22, "<label b-d0pfttvxa2>Student</label>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(23, "\r\n    ");

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "col-md-6");
            builder.AddAttribute(26, CssScope);
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "form-floating");
            builder.AddAttribute(29, CssScope);
            builder.OpenElement(30, "input");
            builder.AddAttribute(31, "type", "text");
            builder.AddAttribute(32, "class", "form-control");
            builder.AddAttribute(33, "id", "class");
            builder.AddAttribute(34, "value", klass?.Name);
            builder.AddAttribute(35, "disabled");
            builder.AddAttribute(36, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(37, "\r\n            ");
            builder.AddMarkupContent(38, "<label b-d0pfttvxa2>Work Class</label>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // An empty list covers an unknown student, a class with no works, and the case where
            // every eligible work already has a mark; all three show the same info box.
            if (marks.Any())
            {
                builder.OpenComponent<EditForm>(39);
                builder.AddComponentParameter(40, "FormName", "form");
                builder.AddComponentParameter(41, "Enhance", true);
                // The student DTO serves only as the form model. RenderMarks ignores the
                // EditContext, and the editable values live in each row's BulkMark.
                builder.AddComponentParameter(42, "Model", learner);
                builder.AddComponentParameter(43, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, AddAll));
                builder.AddAttribute(44, "ChildContent", (RenderFragment<EditContext>)(context => RenderMarks));
                builder.CloseComponent();
            }
            else
            {
                // Sequence numbers 45 to 83 are used inside RenderMarks, so this branch continues
                // at 84 to keep each sequence number unique within the tree.
                builder.AddMarkupContent(84, "<div class=\"alert alert-info text-center m-1\" b-d0pfttvxa2><p b-d0pfttvxa2>No tests found, or all marks were entered.</p></div>");
            }

            builder.OpenComponent<MessageBox>(85);
            builder.AddComponentParameter(86, "Title", "Add Marks");
            builder.AddComponentParameter(87, "Type", type);
            builder.AddComponentParameter(88, "Visible", msgVisible);
            // Lets the MessageBox write back its visibility when dismissed; AddAll waits on this
            // field before navigating.
            builder.AddComponentParameter(89, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => msgVisible = value));
            builder.AddAttribute(90, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(91, "p");
                content.AddAttribute(92, CssScope);
                content.AddContent(93, msg);
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(94, "\r\n");

            builder.OpenComponent<Busy>(95);
            builder.AddComponentParameter(96, "Visible", busy);
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs on first load and again whenever StudentId or ClassId changes, so the list is
        /// always rebuilt for the current route.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await GetMarks();
        }

        private async Task GetMarks()
        {
            // The busy flag is set and a render is forced before the first await, so the Busy
            // overlay appears while the four lookups run.
            busy = true;
            StateHasChanged();
            marks.Clear();
            learner = await student.GetStudentDtoAsync(StudentId);
            // With no student, the class and works are never fetched, and the page falls through
            // to the empty-list message.
            if (learner != null)
            {
                var tests = await work.GetWorkByClassAsync(ClassId);
                klass = await subject.GetClassAsync(ClassId);
                var result = await mark.GetMarksAsync(ClassId, StudentId);

                if (tests != null)
                {
                    foreach (var item in tests)
                    {
                        // Only the date parts are compared. A work dated on the joining day is
                        // included, and one dated the day before is skipped.
                        if (item.Date.Date >= learner.Doj.Date)
                        {
                            // Looks for an existing mark for this work and student. A null result
                            // list is treated the same as no mark found.
                            var mk = result?.FirstOrDefault(y => y.Work.Id == item.Id && y.StudentId == StudentId);

                            if (mk == null)
                            {
                                // Only works without an existing mark reach this point, so the new
                                // BulkMark starts with no score or comment and a MarkId of 0.
                                var bulkMark = new BulkMark
                                {
                                    StudentId = StudentId,
                                    WorkId = item.Id,
                                    Mark = mk?.Score,
                                    Comment = mk?.Comment,
                                    MarkId = mk?.Id ?? 0
                                };
                                var localMark = new LocalBulkMark
                                {
                                    Student = learner,
                                    Work = item,
                                    BulkMark = bulkMark
                                };
                                marks.Add(localMark);
                            }
                        }
                    }
                }

            }
            // Negating the comparison sorts newest first. For example, works dated 1 March and 5
            // March come out as 5 March, then 1 March.
            marks.Sort((x, y) => x.Work.Date.CompareTo(y.Work.Date) * -1);
            busy = false;
            StateHasChanged();
        }

        /// <summary>
        /// Runs as the form's valid-submit callback. Being async void, any exception escaping
        /// outside the try block is not observed by the caller.
        /// </summary>
        private async void AddAll()
        {


            if (klass != null)
            {
                busy = true;
                StateHasChanged();
                // Only rows whose work has a non-empty Code and whose mark was entered are posted.
                // Rows left blank are silently skipped, so the ?? 0 fallback never applies to a
                // row that passes the filter.
                var m = marks.Where(x => !String.IsNullOrEmpty(x.Work.Code) && x.BulkMark.Mark.HasValue).Select(x => new MarkPost
                {
                    Comment = x.BulkMark.Comment,
                    Score = x.BulkMark.Mark ?? 0,
                    StudentId = x.Student.Id,
                    WorkId = x.BulkMark.WorkId,
                }).ToList();
                try
                {
                    // Sends all selected marks in one request. A non-success result shows the
                    // server's message as a warning, and any thrown exception shows its message as
                    // an error.
                    OperationResult result = await mark.AddBulkAsync(new AlrivelSchooling.Dtos.WorkMarks() { Posts = m });
                    if (result.IsSuccess)
                    {
                        type = MessageBox.MessageType.Success;
                        msg = "Marks successfully added.";
                    }
                    else
                    {
                        type = MessageBox.MessageType.Warning;
                        msg = result.Message;
                    }
                }
                catch (Exception ex)
                {
                    type = MessageBox.MessageType.Error;
                    msg = ex.Message;
                }
                // The overlay is cleared and the message shown in the same render, so the outcome
                // replaces the spinner at once.
                busy = false;
                msgVisible = true;
                StateHasChanged();

                // Polls every millisecond until the user closes the MessageBox, which clears
                // msgVisible through VisibleChanged. Navigation therefore waits for the message to
                // be acknowledged.
                while (msgVisible)
                {
                    await Task.Delay(1);
                }
                // Only a success leaves the page; after a warning or error the teacher stays on
                // the form with the entered values intact.
                if (type == MessageBox.MessageType.Success)
                    mgr.NavigateTo($"/student-marks/{StudentId}/{ClassId}",false,false);
            }
            else
            {
                // Reached when the class lookup returned null. Nothing is posted, and the message
                // is shown without waiting or navigating.
                type = MessageBox.MessageType.Info;
                msg = "One or more values couldn't be fetched.";
                msgVisible = true;
                StateHasChanged();
            }


        }

        /// <summary>
        /// Child content of the EditForm. It puts the submit button above the rows, then renders
        /// date, description and possible mark for each row beside an AddBulkMark editor.
        /// </summary>
        private void RenderMarks(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(45, "<div class=\"text-center m-1\" b-d0pfttvxa2><button type=\"submit\" class=\"btn btn-primary\" b-d0pfttvxa2>\r\n                Save\r\n            </button></div>");
            foreach (var item in marks)
            {
                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "row subject-row");
                builder.AddAttribute(48, CssScope);
                // A row without a work still gets its empty outer div but no columns or editor.
                if (item.Work != null)
                {
                    var test = item.Work;

                    builder.OpenElement(49, "div");
                    builder.AddAttribute(50, "class", "col-md-2");
                    builder.AddAttribute(51, CssScope);
                    builder.AddMarkupContent(52, "<div class=\"report-title\" b-d0pfttvxa2>DATE</div>\r\n                        ");
                    builder.OpenElement(53, "div");
                    builder.AddAttribute(54, "class", "report-entry");
                    builder.AddAttribute(55, CssScope);
                    // Formatted as day/month/year, for example 05/03/2024.
                    builder.AddContent(56, item.Work?.Date.ToString("dd/MM/yyyy"));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(57, "\r\n                    ");

                    builder.OpenElement(58, "div");
                    builder.AddAttribute(59, "class", "col-md-3");
                    builder.AddAttribute(60, CssScope);
                    builder.AddMarkupContent(61, "<div class=\"report-title\" b-d0pfttvxa2>WORK</div>\r\n                        ");
                    builder.OpenElement(62, "div");
                    builder.AddAttribute(63, "class", "report-entry");
                    builder.AddAttribute(64, CssScope);
                    builder.AddContent(65, item.Work?.Description);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(66, "\r\n                    ");

                    builder.OpenElement(67, "div");
                    builder.AddAttribute(68, "class", "col-md-2");
                    builder.AddAttribute(69, CssScope);
                    builder.AddMarkupContent(70, "<div class=\"report-title\" b-d0pfttvxa2>POSSIBLE MARK</div>\r\n                        ");
                    builder.OpenElement(71, "div");
                    builder.AddAttribute(72, "class", "report-entry");
                    builder.AddAttribute(73, CssScope);
                    builder.AddContent(74, item.Work?.PossibleMark);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(75, "\r\n                    ");

                    builder.OpenComponent<AddBulkMark>(76);
                    builder.AddComponentParameter(77, "Comment", item.BulkMark.Comment);
                    builder.AddComponentParameter(78, "Mark", item.BulkMark.Mark);
                    builder.AddComponentParameter(79, "StudentId", item.Student.Id);
                    // The editor receives both the individual values and the whole BulkMark,
                    // together with the work's possible mark.
                    builder.AddComponentParameter(80, "PossibleMark", test.PossibleMark);
                    builder.AddComponentParameter(81, "WorkId", test.Id);
                    builder.AddComponentParameter(82, "BulkMark", item.BulkMark);
                    // Replaces this row's BulkMark with the editor's latest value. Because foreach
                    // gives each iteration its own item, each callback updates only its own row,
                    // and AddAll then posts these updated objects.
                    builder.AddComponentParameter(83, "BulkMarkChanged", EventCallback.Factory.Create<BulkMark>(this, value => item.BulkMark = value));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
        }
    }
}
