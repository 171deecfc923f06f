/*
 * A Blazor page lets a user pick an exam, a class and a student from three dropdowns, then shows a
 * StudentReport for the chosen exam and student. When parameters are set, it loads the exams,
 * sorted by closing date with the latest first, and the classes: all of them for admins, otherwise
 * those fetched for the current user's Id. Choosing a class fetches that class's students and
 * clears any chosen student. The report is rendered only while an exam id above zero and a
 * non-empty student id are both held, and a Busy component receives the flag that is raised during
 * the student fetch.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.ResultDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TeacherPortal.Pages.Exams
{
    [Route("/exams/student-results")]
    public class StudentResults : ComponentBase
    {
        /// <summary>
        /// Empty means no student is chosen; together with examId it gates the StudentReport.
        /// </summary>
        private string studentId = string.Empty;
        /// <summary>
        /// True only while GetForm awaits the student list; passed to Busy as Visible.
        /// </summary>
        private bool busy = false;
        [Inject]
        private State State { get; set; } = null!;
        [Inject]
        private ClientForm fom { get; set; } = null!;
        [Inject]
        private ClientStudent std { get; set; } = null!;
        [Inject]
        private ClientExam xam { get; set; } = null!;

        private IEnumerable<Exam>? exams;
        private IEnumerable<StudentDto>? students;
        private IEnumerable<FormResult>? forms;
        /// <summary>
        /// Stays 0 until an exam is picked, and the render check treats 0 as no exam.
        /// </summary>
        private long examId;
        private void GetExam(ChangeEventArgs e)
        {
            // A null event or value becomes null here, and the placeholder option gives an empty
            // value, so both leave the previous examId unchanged.
            var item = e?.Value?.ToString();
            if (!string.IsNullOrEmpty(item))
            {
                // The option values are exam.Id values, so "42" parses to 42.
                examId = long.Parse(item);
            }
        }

        private void GetStudent(ChangeEventArgs e)
        {
            var item = e?.Value?.ToString();
            if (!string.IsNullOrEmpty(item))
            {
                studentId = item;
            }
        }
        /// <summary>
        /// Bound as a plain Action, so the event callback returns at the first await and its
        /// automatic re-render happens before the students arrive; the explicit StateHasChanged
        /// calls render the busy state and then the loaded list.
        /// </summary>
        private async void GetForm(ChangeEventArgs e)
        {
            var item = e?.Value?.ToString();
            if (!string.IsNullOrEmpty(item))
            {
                // Clearing the student hides the report when the class changes, since the old
                // student need not be in the new list.
                studentId = string.Empty;
                // Raising the flag and rendering now makes the Busy component visible for the
                // whole fetch.
                busy = true;
                StateHasChanged();
                try
                {
                    students = await std.GetStudentsByFormAsync(item);
                }
                catch (Exception)
                {
                    // Any failure leaves no student list, so only the placeholder option is
                    // rendered.
                    students = null;
                }
                // Reached whether the fetch succeeded or failed, so the busy flag is always
                // dropped.
                busy = false;
                StateHasChanged();
            }

        }

        /// <summary>
        /// Runs on each parameter set, so exams and classes are refetched every time.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            exams = await xam.GetExamsAsync();
            if (State.IsAdmin)
            {
                forms = await fom.GetAllAsync();
            }
            else
            {
                forms = await fom.GetFormsAsync(State.Id);
            }

            if (exams != null)
            {
                // Only a deferred ordering over the fetched sequence; the sort runs when the exam
                // options are enumerated during rendering.
                exams = exams.OrderByDescending(x => x.ClosingDate);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per source position so that diffing can match frames;
            // inside loops the same numbers repeat for each item.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Student Results")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");
            builder.OpenComponent<Authenticate>(4);
            // All page content is passed to Authenticate as its ChildContent.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderContent);
            builder.CloseComponent();
        }

        private void RenderContent(RenderTreeBuilder content)
        {
            content.AddMarkupContent(6, "<h3>Student Results</h3>\r\n    <hr>\r\n    ");
            content.OpenElement(7, "div");
            content.AddAttribute(8, "class", "row");

            // exam picker
            content.OpenElement(9, "div");
            content.AddAttribute(10, "class", "col-md-4");
            content.OpenElement(11, "div");
            content.AddAttribute(12, "class", "form-floating");
            content.OpenElement(13, "select");
            content.AddAttribute(14, "class", "form-select");
            // Only onchange is wired, so the select's shown value is not driven by examId.
            content.AddAttribute(15, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, GetExam));
            content.AddAttribute(16, "id", "exam");
            content.OpenElement(17, "option");
            content.AddAttribute(18, "value");
            content.AddContent(19, "Select an exam");
            content.CloseElement();
            if (exams != null)
            {
                foreach (var exam in exams)
                {
                    content.OpenElement(20, "option");
                    content.AddAttribute(21, "value", exam.Id);
                    content.AddContent(22, exam.Description);
                    content.CloseElement();
                }
            }
            content.CloseElement();
            content.AddMarkupContent(23, "\r\n                ");
            content.AddMarkupContent(24, "<label for=\"exam\">Exam</label>");
            content.CloseElement();
            content.CloseElement();
            content.AddMarkupContent(25, "\r\n        ");

            // class picker
            content.OpenElement(26, "div");
            content.AddAttribute(27, "class", "col-md-4");
            content.OpenElement(28, "div");
            content.AddAttribute(29, "class", "form-floating");
            content.OpenElement(30, "select");
            content.AddAttribute(31, "class", "form-select");
            // Changing the class triggers the student fetch in GetForm.
            content.AddAttribute(32, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, GetForm));
            content.OpenElement(33, "option");
            content.AddAttribute(34, "value");
            content.AddContent(35, "Select a class");
            content.CloseElement();
            if (forms != null)
            {
                foreach (var form in forms)
                {
                    content.OpenElement(36, "option");
                    content.AddAttribute(37, "value", form.Id);
                    content.AddContent(38, form.Name);
                    content.CloseElement();
                }
            }
            content.CloseElement();
            content.AddMarkupContent(39, "\r\n                ");
            content.AddMarkupContent(40, "<label for=\"exam\">Class</label>");
            content.CloseElement();
            content.CloseElement();
            content.AddMarkupContent(41, "\r\n        ");

            // student picker
            content.OpenElement(42, "div");
            content.AddAttribute(43, "class", "col-md-4");
            content.OpenElement(44, "div");
            content.AddAttribute(45, "class", "form-floating");
            content.OpenElement(46, "select");
            content.AddAttribute(47, "class", "form-select");
            content.AddAttribute(48, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, GetStudent));
            content.AddAttribute(49, "id", "exam");
            content.OpenElement(50, "option");
            content.AddAttribute(51, "value");
            content.AddContent(52, "Select a student");
            content.CloseElement();
            // Null before any class is chosen or after a failed fetch, leaving only the
            // placeholder.
            if (students != null)
            {
                foreach (var student in students)
                {
                    content.OpenElement(53, "option");
                    content.AddAttribute(54, "value", student.Id);
                    content.AddContent(55, student.FullName);
                    content.CloseElement();
                }
            }
            content.CloseElement();
            content.AddMarkupContent(56, "\r\n                ");
            content.AddMarkupContent(57, "<label for=\"exam\">Student</label>");
            content.CloseElement();
            content.CloseElement();

            content.CloseElement();

            // With examId 7 and studentId "S1" the report is rendered with those two parameters;
            // with examId 0 or an empty studentId nothing is rendered.
            if (!string.IsNullOrEmpty(studentId) && examId > 0)
            {
                content.OpenComponent<StudentReport>(58);
                content.AddComponentParameter(59, "ExamId", examId);
                content.AddComponentParameter(60, "StudentId", studentId);
                content.CloseComponent();
            }

            // Always rendered; only its Visible parameter changes with busy.
            content.OpenComponent<Busy>(61);
            content.AddComponentParameter(62, "Visible", busy);
            content.CloseComponent();
        }
    }
}
