/*
 * A hand-built Blazor page that lets a user pick a class and a date range, then shows the works in
 * that range as columns with per-work statistics and a grid of each student's scores colored by
 * pass or fail. Classes and forms load whenever parameters are set. Submitting the filter runs
 * GetEntries, which works out the form level, fetches the works and then the students, and toggles
 * the Busy overlay along the way. Rendering reads the shared fields entries, students, level,
 * progress and label, and each grid cell finds its score through GetMark.
 */
using System.Globalization;
using System.Linq.Expressions;
using AlrivelComponents.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.ResultDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using PdfClient;

namespace TeacherPortal.Pages.Works
{
    [Route("/mark-schedule")]
    public class MarkSchedule : ComponentBase
    {
        #region Parameters, Properties, Fields, Records
        /// <summary>
        /// Model for the EditForm. Subject holds the chosen class Id, because each option's value
        /// is cls.Id. The range defaults to the 30 days ending today.
        /// </summary>
        class Filter
        {
            public string Subject { get; set; }
            public DateTime From { get; set; } = DateTime.Today.AddDays(-30);
            public DateTime To { get; set; } = DateTime.Today;
        }

        [Inject] private AlrivelSchooling.Dtos.State State { get; set; }
        [Inject] private ClientForm fm { get; set; }
        [Inject] private ClientClass subj { get; set; }
        [Inject] private ClientMark mark { get; set; }
        [Inject] private ClientWork work { get; set; }
        [Inject] private ClientStudent student { get; set; }

        /// <summary>
        /// Null until the first submit. Both the summary and every table column are driven by this
        /// sequence.
        /// </summary>
        private IEnumerable<ScheduleWork> entries;
        private Filter filter = new();
        private IEnumerable<StudentDto> students;

        /// <summary>
        /// Progress and label feed the Busy component. Progress jumps to 50 once works load, and
        /// the mark table then maps students onto 50 to 100.
        /// </summary>
        int progress = 0;
        string label;
        /// <summary>
        /// Taken from the form of the selected class. If no form matches, the previous value is
        /// kept, so before any match it is the enum's default.
        /// </summary>
        private FormLevel level;
        private IEnumerable<Form> forms;
        private IEnumerable<ClassResult> classes;
        private bool busy = false;
        #endregion

        #region Rendering

        /// <summary>
        /// The Busy overlay is rendered as a sibling after the authenticated content, so it
        /// reflects busy, progress and label at each render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Mark Schedules")));
            builder.CloseComponent();

            builder.OpenComponent<Authenticate>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderContent);
            builder.CloseComponent();

            builder.OpenComponent<Busy>(5);
            builder.AddComponentParameter(6, "Visible", busy);
            builder.AddComponentParameter(7, "Progress", progress);
            builder.AddComponentParameter(8, "Text", label);
            builder.CloseComponent();
        }

        private void RenderContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");
            builder.AddMarkupContent(2, "<h3>Mark Schedule</h3>\r\n<hr>\r\n");
            builder.OpenComponent<EditForm>(3);
            builder.AddComponentParameter(4, "FormName", "form");
            builder.AddComponentParameter(5, "Enhance", true);
            builder.AddComponentParameter(6, "Model", filter);
            builder.AddComponentParameter(7, "class", "row");
            builder.AddComponentParameter(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, GetEntries));
            // The EditContext argument is ignored. The lambda only converts the RenderFilterFields
            // method group to a RenderFragment.
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment<EditContext>)(context => RenderFilterFields));
            builder.CloseComponent();
            builder.CloseElement();

            // When entries is null or empty, NoData is shown instead of the results. That includes
            // the state before any submit and a submit that failed or found nothing.
            if (entries != null && entries.Any())
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "row m-1");
                RenderSummary(builder, 12);
                RenderMarkTable(builder, 13);
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<NoData>(14);
                builder.AddComponentParameter(15, "DetailData", "schedule data");
                builder.CloseComponent();
            }
        }

        private void RenderFilterFields(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-4 form-floating");
            builder.OpenComponent<InputSelect<string>>(2);
            builder.AddAttribute(3, "class", "form-select");
            builder.AddAttribute(4, "id", "subject");
            builder.AddComponentParameter(5, "Value", filter.Subject);
            // The callback writes straight into filter.Subject. ValueExpression lets InputSelect
            // identify that field for validation.
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => filter.Subject = value));
            builder.AddComponentParameter(7, "ValueExpression", (Expression<Func<string>>)(() => filter.Subject));
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)RenderClassOptions);
            builder.CloseComponent();
            builder.AddMarkupContent(9, "<label for=\"subject\">Class</label>");
            builder.CloseElement();

            RenderDateField(builder, 10, "from", "From", filter.From, value => filter.From = value);
            RenderDateField(builder, 11, "to", "To", filter.To, value => filter.To = value);

            builder.AddMarkupContent(12, "<div class=\"col-md-2 form-floating\"><input type=\"submit\" value=\"Submit\" class=\"btn btn-primary\"></div>");
        }

        private void RenderClassOptions(RenderTreeBuilder builder)
        {
            // An empty value gives a placeholder choice, which matches filter.Subject starting as
            // null.
            builder.AddMarkupContent(0, "<option value>Select a class</option>");
            if (classes != null && classes.Any())
            {
                foreach (var cls in classes)
                {
                    builder.OpenElement(1, "option");
                    builder.AddAttribute(2, "value", cls.Id);
                    builder.AddContent(3, cls.Name);
                    builder.CloseElement();
                }
            }
        }

        private void RenderDateField(RenderTreeBuilder builder, int sequence, string id, string caption, DateTime value, Action<DateTime> setter)
        {
            // Opening a region gives this call its own sequence space, so the From and To fields
            // can both use 0 to 8 without clashing.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-2 form-floating");
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "type", "date");
            builder.AddAttribute(4, "id", id);
            builder.AddAttribute(5, "class", "form-control");
            // The HTML date input expects yyyy-MM-dd, so the value is formatted with that pattern
            // and invariant culture. The binder below parses with the same pattern before calling
            // setter.
            builder.AddAttribute(6, "value", BindConverter.FormatValue(value, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.AddAttribute(7, "onchange", EventCallback.Factory.CreateBinder(this, setter, value, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            // This tells the renderer that the onchange handler updates the value attribute.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(8, $"<label for=\"{id}\">{caption}</label>");
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderSummary(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-12");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card m-2");
            builder.AddMarkupContent(4, "<div class=\"card-header\"><h4>Schedule Summary</h4></div>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card-body");
            builder.OpenElement(7, "table");
            builder.AddAttribute(8, "class", "table small table-borderless");
            builder.OpenElement(9, "tbody");

            // Each work type produces one row only if it has at least one entry. A type with a
            // count of 3 renders its name followed by "s" and then 3, while types with a count of
            // zero are skipped.
            foreach (var workType in Enum.GetValues<WorkType>())
            {
                var count = entries.Count(x => x.Type == workType);
                if (count > 0)
                {
                    builder.OpenElement(10, "tr");
                    builder.OpenElement(11, "td");
                    builder.AddAttribute(12, "class", "text-end");
                    builder.AddAttribute(13, "style", "width:50%");
                    builder.AddContent(14, workType);
                    builder.AddContent(15, "s");
                    builder.CloseElement();
                    builder.OpenElement(16, "td");
                    builder.AddContent(17, count);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderMarkTable(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-12");

            // The caller already renders this only when entries is non-empty, so this check
            // repeats that condition.
            if (entries != null && entries.Any())
            {
                builder.OpenElement(2, "table");
                builder.AddAttribute(3, "class", "table small table-striped table-bordered table-responsive-md");
                builder.OpenElement(4, "thead");
                // Works are laid out as columns, so each statistic becomes one header row with one
                // cell per work.
                RenderHeaderRow(builder, 5, "Topic", work => work.Description);
                RenderHeaderRow(builder, 6, "Type", work => work.Type);
                RenderHeaderRow(builder, 7, "Date", work => work.Date.ToString("dd/MM/yyyy"));
                RenderHeaderRow(builder, 8, "Possible Mark", work => work.PossibleMark);
                RenderHeaderRow(builder, 9, "Highest Mark", work => work.HighestMark);
                RenderHeaderRow(builder, 10, "Lowest Mark", work => work.LowestMark);
                RenderHeaderRow(builder, 11, "Average Mark", work => work.AverageMark);
                builder.OpenElement(12, "tr");
                builder.AddMarkupContent(13, "<th>Student</th>");
                // One empty header cell per work keeps the Student row aligned with the work
                // columns.
                foreach (var work in entries)
                {
                    builder.AddMarkupContent(14, "<th></th>");
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(15, "tbody");
                // With no students, the body stays empty while the header rows still show.
                if (students != null && students.Any())
                {
                    int total = students.Count();
                    int index = 1;
                    foreach (var pupil in students)
                    {
                        // Student positions are mapped onto 50 to 100. With 4 students, index 1
                        // gives 50 + (int)12.5 = 62 and index 4 gives 100.
                        progress = 50 + (int)((float)index / total * 50f);
                        label = "Processing " + pupil.FullName + "'s marks...";

                        builder.OpenElement(16, "tr");
                        builder.OpenElement(17, "td");
                        builder.AddContent(18, pupil.FullName);
                        builder.CloseElement();

                        foreach (var work in entries)
                        {
                            var studentMark = GetMark(pupil.Id, work.Id);
                            if (studentMark != null)
                            {
                                // The score becomes an integer percentage of the possible mark
                                // before the pass check against the class's form level. For
                                // example, 18 of 25 gives 72.
                                var passed = Mark.IsPass((int)((float)studentMark.Score / work.PossibleMark * 100f), level);
                                builder.OpenElement(19, "td");
                                builder.AddAttribute(20, "class", passed ? "text-center text-success" : "text-center text-danger");
                                builder.AddContent(21, studentMark.Score);
                                builder.CloseElement();
                            }
                            else
                            {
                                // A student with no mark for a work still gets an empty cell, so
                                // later cells stay under the right column.
                                builder.AddMarkupContent(22, "<td></td>");
                            }
                        }

                        builder.CloseElement();
                        index++;
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one header row: a caption cell, then value(work) for each work in entries order.
        /// The object result is handed to AddContent for display.
        /// </summary>
        private void RenderHeaderRow(RenderTreeBuilder builder, int sequence, string caption, Func<ScheduleWork, object> value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "tr");
            builder.AddMarkupContent(1, $"<th class=\"text-end\">{caption}</th>");
            foreach (var work in entries)
            {
                builder.OpenElement(2, "th");
                builder.AddAttribute(3, "class", "text-center");
                builder.AddContent(4, value(work));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }
        #endregion

        #region Lifecycle

        /// <summary>
        /// Runs on every parameter set and reloads both lists. Forms are needed later to find the
        /// level of the chosen class.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            classes = await subj.GetClassesByTeacherAsync(State.Id, false);
            forms = await fm.GetLocalFormsAsync(State.Id);
        }
        #endregion

        #region Operations

        /// <summary>
        /// Handles a valid filter submit. The steps are: show the overlay, resolve the level, fetch
        /// works, update progress, fetch students, then hide the overlay.
        /// </summary>
        private async Task GetEntries()
        {
            busy = true;
            label = "Getting marks";
            // Finds the class whose Id equals filter.Subject, takes its FormId, finds the form
            // with that Id, and uses its Level. A null at any step falls back to the current
            // level.
            level = forms?.FirstOrDefault(x => x.Id == classes?.FirstOrDefault(c => c.Id == filter.Subject)?.FormId)?.Level ?? level;
            // Rendering here shows the overlay before the first await starts.
            StateHasChanged();

            try
            {
                // Works are fetched before students. If the student call throws, entries already
                // holds the new works while students keeps its earlier value.
                entries = await work.GetWorkByClassAsync(filter.Subject, filter.From, filter.To);
                progress = 50;
                label = "Preparing";
                StateHasChanged();
                students = await student.GetStudentsByClassAsync(filter.Subject);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            // Runs after both success and a caught exception, so the overlay always closes.
            busy = false;
            StateHasChanged();
        }

        /// <summary>
        /// Reloads the classes for State.Id and re-renders so the class options refresh.
        /// </summary>
        private async Task GetSubjects()
        {
            classes = await subj.GetClassesByTeacherAsync(State.Id, false);

            StateHasChanged();
        }

        /// <summary>
        /// Returns null when entries is null, when no work has this Id, or when the work has no
        /// mark for this student. The table calls this once per student and work cell, and each
        /// call searches entries from the start.
        /// </summary>
        private Mark GetMark(string studentId, string testId)
        {
            var entry = entries?.FirstOrDefault(x => x.Id == testId);
            if (entry == null)
                return null;

            return entry.Marks?.FirstOrDefault(x => x.StudentId == studentId);
        }
        #endregion
    }
}
