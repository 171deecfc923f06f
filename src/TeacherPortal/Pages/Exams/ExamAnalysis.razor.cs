/*
 * A Blazor page where a teacher picks one of their classes and an exam, then sees the exam's
 * contributing work, each student's marks, symbol frequencies and summary statistics.
 * OnParametersSetAsync fills both dropdowns, and each option carries its item serialized as JSON.
 * ClassChange and ExamChange deserialize the chosen item into klass or xam and call GetEntries,
 * which only loads once both are chosen, then resets and recomputes every derived field. GetPdf
 * turns the loaded entries into PDF bytes in data, which replaces the Get PDF button with an
 * embedded viewer until the next GetEntries clears it.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using ResultDtos = AlrivelSchooling.ResultDtos;

namespace TeacherPortal.Pages.Exams
{
    [Route("/exams/exam-analysis")]
    public class ExamAnalysis : ComponentBase
    {
        [Inject] private State State { get; set; }
        [Inject] private ClientReport rep { get; set; }
        [Inject] private ClientSubjectComment com { get; set; }
        [Inject] private ClientExamTest examTest { get; set; }
        [Inject] private ClientWork work { get; set; }
        [Inject] private ClientClass subj { get; set; }
        [Inject] private ClientExam exam { get; set; }
        /// <summary>
        /// Rebuilt on each load with one entry per distinct symbol, sorted by symbol; the breakdown
        /// table only renders while it is non-empty.
        /// </summary>
        List<Grade> grades = new();
        IEnumerable<ResultDtos.ClassResult> classes;
        /// <summary>
        /// Both selections start as non-null placeholders so the heading can read their names
        /// before any choice is made.
        /// </summary>
        Exam xam = new();
        /// <summary>
        /// Form and Subject are pre-created with empty text so the default object has no null
        /// parts; the empty Id keeps GetEntries from loading until a real class is chosen.
        /// </summary>
        Class klass = new()
        {
            Form = new(){Description = ""},
            Subject = new(){Name = ""}
        };
        bool busy = false;
        /// <summary>
        /// These four whole numbers are shown with a percent sign in the summary; GetEntries resets
        /// them to zero before each load.
        /// </summary>
        int minMark = 0;
        int maxMark = 0;
        int aveMark = 0;
        int passRate = 0;
        /// <summary>
        /// Students tied at the lowest and highest mark, held as deferred queries over the entries
        /// that were current when they were built; null hides the matching summary row.
        /// </summary>
        IEnumerable<Student> mins = null;
        IEnumerable<Student> maxes = null;
        IEnumerable<Exam> exams = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, "Exam Analysis");
            }));
            builder.CloseComponent();

            builder.OpenComponent<AlrivelComponents.Components.Authenticate>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(b =>
            {
                b.AddMarkupContent(6, "<h2>Exam Analysis</h2>");

                b.OpenElement(7, "div");
                b.AddAttribute(8, "class", "row");

                b.OpenElement(9, "div");
                b.AddAttribute(10, "class", "col-md-4");
                b.OpenElement(11, "select");
                b.AddAttribute(12, "class", "form-select");
                // Each option's value is the whole class serialized as JSON, so the handler
                // rebuilds the selection from the event value without another lookup.
                b.AddAttribute(13, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ClassChange));
                b.OpenElement(14, "option");
                // The placeholder option has an empty value, which the change handlers treat as
                // "keep the current selection".
                b.AddAttribute(15, "value");
                b.AddContent(16, "Select a class");
                b.CloseElement();
                if (classes != null && classes.Any())
                {
                    foreach (var c in classes)
                    {
                        b.OpenElement(17, "option");
                        // The serialized ClassResult is later read back as a Class, so only the
                        // properties whose names match Class carry over.
                        b.AddAttribute(18, "value", JsonSerializer.Serialize(c));
                        b.AddContent(19, c.Name);
                        b.CloseElement();
                    }
                }
                b.CloseElement();
                b.CloseElement();

                b.OpenElement(21, "div");
                b.AddAttribute(22, "class", "col-md-4");
                b.OpenElement(23, "select");
                b.AddAttribute(24, "class", "form-select");
                b.AddAttribute(25, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ExamChange));
                b.OpenElement(26, "option");
                b.AddAttribute(27, "value");
                b.AddContent(28, "Select an exam");
                b.CloseElement();
                if (exams != null)
                {
                    foreach (var ex in exams)
                    {
                        b.OpenElement(29, "option");
                        b.AddAttribute(30, "value", JsonSerializer.Serialize(ex));
                        b.AddContent(31, ex.Description);
                        b.CloseElement();
                    }
                }
                b.CloseElement();
                b.CloseElement();

                b.OpenElement(33, "div");
                b.AddAttribute(34, "class", "col-md-4");
                // A generated PDF takes priority; the Get PDF button only appears when there is no
                // PDF yet and at least one entry is loaded.
                if (data != null)
                {
                    b.OpenComponent<AlrivelComponents.Components.EmbedMedia>(35);
                    b.AddComponentParameter(36, "Data", data);
                    b.AddComponentParameter(37, "Name", "exam-analysis.pdf");
                    b.AddComponentParameter(38, "ShowDownloadButton", true);
                    b.CloseComponent();
                }
                else if (entries != null && entries.Any())
                {
                    b.OpenElement(39, "button");
                    b.AddAttribute(40, "class", "btn btn-outline-secondary");
                    b.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GetPdf));
                    b.AddMarkupContent(42, "<span class=\"oi oi-print\"></span> Get PDF");
                    b.CloseElement();
                }
                b.CloseElement();
                b.CloseElement();

                b.OpenElement(44, "h3");
                b.AddAttribute(45, "class", "text-center");
                // Before a selection these are the placeholder names, so the heading shows just
                // the line break and "Analysis".
                b.AddContent(46, klass.Name);
                b.AddMarkupContent(47, " <br>");
                b.AddContent(48, xam.Description);
                b.AddMarkupContent(49, " Analysis");
                b.CloseElement();

                b.OpenElement(51, "table");
                b.AddAttribute(52, "class", "table-bordered table table-striped small");
                b.AddMarkupContent(53, "<thead><tr><th class=\"text-center\">Work</th><th class=\"text-center\">Possible Mark</th><th class=\"text-center\">Date</th><th class=\"text-center\">Weight <br>(%)</th></tr></thead>");
                b.OpenElement(54, "tbody");
                // The order of examTests sets the column order used again in the Performance
                // Details header.
                if (examTests != null && examTests.Any())
                {
                    foreach (var t in examTests)
                    {
                        b.OpenElement(55, "tr");
                        b.OpenElement(56, "td");
                        b.AddContent(57, t.Test.Description);
                        b.CloseElement();
                        b.OpenElement(59, "td");
                        b.AddAttribute(60, "class", "text-center");
                        b.AddContent(61, t.Test.PossibleMark);
                        b.CloseElement();
                        b.OpenElement(63, "td");
                        b.AddAttribute(64, "class", "text-center");
                        b.AddContent(65, t.Test.Date.ToString("dd/MM/yyyy"));
                        b.CloseElement();
                        b.OpenElement(67, "td");
                        b.AddAttribute(68, "class", "text-center");
                        b.AddContent(69, t.Weight);
                        b.CloseElement();
                        b.CloseElement();
                    }
                }
                b.CloseElement();
                b.CloseElement();

                if (grades.Any())
                {
                    b.AddMarkupContent(70, "<h4>Breakdown of Symbols</h4>");
                    b.OpenElement(71, "table");
                    b.AddAttribute(72, "class", "table-bordered table table table-striped small");
                    b.AddMarkupContent(73, "<thead><tr><th class=\"text-center\">Symbol</th><th class=\"text-center\">Frequency</th></tr></thead>");
                    b.OpenElement(74, "tbody");
                    foreach (var g in grades)
                    {
                        b.OpenElement(75, "tr");
                        b.OpenElement(76, "td");
                        b.AddAttribute(77, "class", "text-center");
                        b.AddContent(78, g.Symbol);
                        b.CloseElement();
                        b.OpenElement(80, "td");
                        b.AddAttribute(81, "class", "text-center");
                        b.AddContent(82, g.Count);
                        b.CloseElement();
                        b.CloseElement();
                    }
                    b.OpenElement(83, "tr");
                    b.AddMarkupContent(84, "<td class=\"text-center\">&nbsp;</td>");
                    b.OpenElement(85, "td");
                    b.AddAttribute(86, "class", "text-center");
                    // Every entry is counted under exactly one distinct symbol, so this total
                    // equals the number of entries; for symbols A, A, B the rows are A 2 and B 1
                    // and the total is 3.
                    b.AddContent(87, symCount);
                    b.CloseElement();
                    b.CloseElement();
                    b.CloseElement();
                    b.CloseElement();
                }

                b.AddMarkupContent(88, "<h4>Performance Details</h4>");
                b.OpenElement(89, "table");
                b.AddAttribute(90, "class", "table-bordered table table-striped small");
                b.OpenElement(91, "thead");
                b.OpenElement(92, "tr");
                // Student spans both header rows, and each test spans two columns to sit over its
                // Mark and Weighted Mark subheaders in the second row.
                b.AddMarkupContent(93, "<th rowspan=\"2\" class=\"text-center\">Student</th>");
                if (examTests != null && examTests.Any())
                {
                    foreach (var t in examTests)
                    {
                        b.OpenElement(94, "th");
                        b.AddAttribute(95, "colspan", "2");
                        b.AddAttribute(96, "class", "text-center");
                        b.AddContent(97, t.Test.Description);
                        b.CloseElement();
                    }
                }
                b.AddMarkupContent(98, "<th colspan=\"3\" class=\"text-center\">Final</th>");
                b.CloseElement();
                b.OpenElement(100, "tr");
                if (examTests != null && examTests.Any())
                {
                    foreach (var t in examTests)
                    {
                        b.AddMarkupContent(101, "<th class=\"text-center\">Mark</th>");
                        b.AddMarkupContent(102, "<th class=\"text-center\">Weighted Mark</th>");
                    }
                }
                b.AddMarkupContent(103, "<th class=\"text-center\">Exam Mark</th>");
                b.AddMarkupContent(104, "<th class=\"text-center\">Symbol</th>");
                b.AddMarkupContent(105, "<th class=\"text-center\">Position</th>");
                b.CloseElement();
                b.CloseElement();
                b.OpenElement(107, "tbody");
                if (entries != null && entries.Any())
                {
                    foreach (var entry in entries)
                    {
                        // Each student's row is coloured by the pass flag of their final entry,
                        // not by any single test.
                        string css = entry.Entry.Entry.IsPass ? "text-success" : "text-danger";
                        b.OpenElement(108, "tr");
                        b.AddAttribute(109, "class", css);
                        b.OpenElement(110, "td");
                        b.AddContent(111, entry.Entry.Student.FullName);
                        b.CloseElement();
                        // Cells are written in ExamMarks order, so that order has to match
                        // examTests for the marks to sit under the right test headers.
                        foreach (var m in entry.ExamMarks)
                        {
                            b.OpenElement(112, "td");
                            b.AddAttribute(113, "class", "text-center");
                            b.AddContent(114, m.Mark);
                            b.CloseElement();
                            b.OpenElement(116, "td");
                            b.AddAttribute(117, "class", "text-center");
                            b.AddContent(118, m.WeightedMark);
                            b.CloseElement();
                        }
                        b.OpenElement(119, "td");
                        b.AddAttribute(120, "class", "text-center");
                        b.AddContent(121, entry.Entry.Entry.Mark);
                        b.CloseElement();
                        b.OpenElement(123, "td");
                        b.AddAttribute(124, "class", "text-center");
                        b.AddContent(125, entry.Entry.Entry.Symbol);
                        b.CloseElement();
                        b.OpenElement(127, "td");
                        b.AddAttribute(128, "class", "text-center");
                        b.AddContent(129, entry.Entry.Entry.Position);
                        b.CloseElement();
                        b.CloseElement();
                    }
                }
                b.CloseElement();
                b.CloseElement();

                b.AddMarkupContent(131, "<h4>Performance Summary</h4>");
                // The sequence numbers are spaced apart because each helper opens its own region,
                // which restarts numbering from zero inside it.
                SummaryRow(b, 132, "Pass Rate", passRate);
                SummaryRow(b, 144, "Average", aveMark);
                SummaryRow(b, 156, "Lowest", minMark);
                SummaryRow(b, 168, "Highest", maxMark);
                if (maxes != null && maxes.Any())
                {
                    StudentsRow(b, 179, "Highest Performers", maxes);
                }
                if (mins != null && mins.Any())
                {
                    StudentsRow(b, 193, "Lowest Performers", mins);
                }
            }));
            builder.CloseComponent();

            // The busy overlay sits outside Authenticate and follows the busy flag set around each
            // load and PDF build.
            builder.OpenComponent<AlrivelComponents.Components.Busy>(208);
            builder.AddComponentParameter(209, "Visible", busy);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one label and value pair followed by a percent sign inside a region, so its
        /// internal sequence numbers never clash with the caller's.
        /// </summary>
        static void SummaryRow(RenderTreeBuilder b, int seq, string label, int value)
        {
            b.OpenRegion(seq);
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "row");
            b.OpenElement(2, "div");
            b.AddAttribute(3, "class", "col-md-6");
            b.OpenElement(4, "div");
            b.AddAttribute(5, "class", "row");
            b.OpenElement(6, "div");
            b.AddAttribute(7, "class", "col-6 text-end");
            b.AddContent(8, label);
            b.CloseElement();
            b.OpenElement(9, "div");
            b.AddAttribute(10, "class", "col-6 fw-bold");
            b.AddContent(11, value);
            b.AddContent(12, "%");
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseRegion();
        }

        /// <summary>
        /// Renders a label beside an unstyled list of student names; each list item reuses the same
        /// sequence number on every pass of the loop, as repeated output is expected to.
        /// </summary>
        static void StudentsRow(RenderTreeBuilder b, int seq, string label, IEnumerable<Student> students)
        {
            b.OpenRegion(seq);
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "row");
            b.OpenElement(2, "div");
            b.AddAttribute(3, "class", "col-md-6");
            b.OpenElement(4, "div");
            b.AddAttribute(5, "class", "row");
            b.OpenElement(6, "div");
            b.AddAttribute(7, "class", "col-6 text-end");
            b.AddContent(8, label);
            b.CloseElement();
            b.OpenElement(9, "div");
            b.AddAttribute(10, "class", "col-6 fw-bold");
            b.OpenElement(11, "ul");
            b.AddAttribute(12, "class", "m-0 p-0");
            foreach (var student in students)
            {
                b.OpenElement(13, "li");
                b.AddAttribute(14, "class", "m-0 p-0");
                b.AddContent(15, student.FullName);
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseRegion();
        }

        /// <summary>
        /// Runs on every parameter set, so both dropdown lists are fetched again each time; the
        /// classes query uses the signed-in teacher's Id from State.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            classes = await subj.GetClassesByTeacherAsync(State.Id, false);
            exams = await exam.GetExamsAsync();
        }
        #region Actions
        /// <summary>
        /// Loads and summarises results only once a class and an exam are both chosen, which is why
        /// either dropdown change can call it safely.
        /// </summary>
        async Task GetEntries()
        {
            if (xam.Id > 0 && !string.IsNullOrEmpty(klass.Id))
            {
                // Clearing data drops any PDF built for the previous selection, so the Get PDF
                // button returns after the reload.
                data = null;
                busy = true;
                // The handlers are async void, so the page is told to redraw here to show the busy
                // overlay before the awaited calls.
                StateHasChanged();
                grades = new();
                // Every derived value is reset first so nothing from the previous selection
                // survives a load that returns no entries.
                minMark = maxMark = aveMark = passRate = 0; mins = maxes = null;
                examTests = await examTest.GetWorkAsync(klass.Id, xam.Id);
                entries = await com.GetAnalysisAsync(klass.Id, xam.Id);
                // With no entries the statistics stay at zero and the summary student rows stay
                // hidden.
                if (entries != null && entries.Any())
                {
                    minMark = entries?.Min(x => x.Entry.Entry.Mark) ?? 0;
                    maxMark = entries?.Max(x => x.Entry.Entry.Mark) ?? 0;
                    // The average is cut down to a whole number; marks 50, 61 and 74 average 61.67
                    // and show as 61.
                    aveMark = (int)(entries?.Average(x => x.Entry.Entry.Mark) ?? 0);
                    mins = entries?.Where(x => x.Entry.Entry.Mark == minMark).Select(x => x.Entry.Student);
                    maxes = entries?.Where(x => x.Entry.Entry.Mark == maxMark).Select(x => x.Entry.Student);
                    var passed = entries?.Where(x => x.Entry.Entry.IsPass).Count();
                    double pass = (double)passed;
                    double count = entries?.Count() ?? 0;
                    // The Any check above keeps count above zero; 2 passes out of 3 entries gives
                    // 66.67, truncated to 66.
                    passRate = (int)(pass / count * 100);
                    // One Grade is added per distinct symbol, each counting how many entries carry
                    // that symbol.
                    var symbols = entries?.Select(y => y.Entry.Entry.Symbol).Distinct();
                    if (symbols != null)
                    {
                        foreach (var symbol in symbols)
                        {

                            grades.Add(new Grade()
                            {
                                Count = entries?.Count(x => x.Entry.Entry.Symbol == symbol) ?? 0,
                                Symbol = symbol
                            });
                        }
                    }
                    // Rows are ordered by a culture-sensitive string comparison of the symbols.
                    grades.Sort((x, y) => x.Symbol.CompareTo(y.Symbol));
                    symCount = grades.Sum(x => x.Count);
                    // Reordering by name comes after the statistics, and mins and maxes keep
                    // reading the unordered sequence captured earlier.
                    entries = entries.OrderBy(x => x.Entry.Student.FullName);
                }
                // busy is only raised inside this branch, so it is only cleared here.
                busy = false;
            }
            // This redraw runs even when the selection is incomplete, so the page reflects
            // whichever dropdown just changed.
            StateHasChanged();
        }
        /// <summary>
        /// Async void lets this bind as a plain change handler, but the event finishes before the
        /// load does, so GetEntries makes its own redraw calls.
        /// </summary>
        private async void ClassChange(ChangeEventArgs e)
        {
            if (e.Value != null)
            {
                string s = e.Value.ToString();
                if (!string.IsNullOrEmpty(s))
                {
                    // Anything that deserializes to null leaves the current class in place.
                    var cl = JsonSerializer.Deserialize<Class>(s);
                    if (cl != null)
                    {
                        klass = cl;
                    }
                }
            }
            // Called even when the placeholder is chosen; klass then keeps its previous value, so
            // the earlier class and exam pair is reloaded.
            await GetEntries();
        }
        private async void ExamChange(ChangeEventArgs e)
        {
            // Follows the same steps as ClassChange, for the exam selection.
            if (e.Value != null)
            {
                string s = e.Value.ToString();
                if (!string.IsNullOrEmpty(s))
                {
                    var x = JsonSerializer.Deserialize<Exam>(s);
                    if (x != null)
                    {
                        xam = x;
                    }
                }
            }
            await GetEntries();
        }
        /// <summary>
        /// Builds an HTML report from the loaded entries, tests, exam and class and converts it to
        /// PDF bytes, showing the busy overlay while this runs.
        /// </summary>
        private async void GetPdf()
        {
            busy = true;
            StateHasChanged();
            data = await PdfClient.PdfGetter.SaveAsync(Analyser.GetExamAnalysisHtml(entries, examTests, xam, klass), false);
            busy = false;
            StateHasChanged();
        }
        /// <summary>
        /// PDF bytes for the current selection; non-null switches the third column from the button
        /// to the embedded viewer.
        /// </summary>
        byte[] data = null;
        #endregion
        #region Properties
        /// <summary>
        /// The work that makes up the selected exam, each with its weight; null until a full
        /// selection has been loaded.
        /// </summary>
        IEnumerable<ResultDtos.ExamTestResult> examTests;
        /// <summary>
        /// Per-student analysis for the selected class and exam, sorted by student name after the
        /// statistics are worked out.
        /// </summary>
        IEnumerable<Analysis> entries = null;
        /// <summary>
        /// Total of all symbol frequencies, shown in the last row of the breakdown table.
        /// </summary>
        int symCount = 0;
        #endregion
        /// <summary>
        /// A value type holding one symbol and how many entries carry it; grades stores copies,
        /// which are then sorted in place.
        /// </summary>
        public struct Grade
        {
            public string Symbol { get; set; }
            public int Count { get; set; }
        }
    }
}
