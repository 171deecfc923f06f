/*
 * Builds an HTML analysis report for one exam in one class and returns it inside the page template
 * from MiscellaneousText. The first pass over the analysis entries works out the lowest, highest
 * and average marks, the pass rate, how often each symbol occurs, and which students tie for the
 * top and bottom marks. The report then adds a table of the exam's tests, a symbol breakdown, a
 * row per student and a summary block. The exam tests supply the column headers, and each entry's
 * ExamMarks supply that student's cells.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.ResultDtos;
using System.Net;
using System.Text;

namespace TeacherPortal.Pages.Exams;

public class Analyser
{
    /// <summary>
    /// Turns the value into text and HTML-encodes it; a null value gives null, which string
    /// interpolation writes as nothing.
    /// </summary>
    private static string Encode(object value) => WebUtility.HtmlEncode(value?.ToString());
    /// <summary>
    /// Entries and examTests may be null or empty, but exam and klass are used without a null
    /// check.
    /// </summary>
    public static string GetExamAnalysisHtml(IEnumerable<Analysis> entries,
        IEnumerable<ExamTestResult> examTests, Exam exam, Class klass)
    {
        List<ExamAnalysis.Grade> grades = [];
        // These stay 0 when there are no entries, so the summary then shows 0% for each figure.
        int minMark = 0;
        int maxMark = 0;
        int avgMark = 0;
        int passRate = 0;
        int totalCount = 0;
        // These stay null without entries, which makes the performer sections below skip
        // themselves.
        IEnumerable<Student> lowestPerformers = null;
        IEnumerable<Student> highestPerformers = null;

        grades = [];
        if (entries is not null && entries.Any())
        {
            minMark = entries.Min(x => x.Entry.Entry.Mark);
            maxMark = entries.Max(x => x.Entry.Entry.Mark);
            // The int cast truncates the mean, so marks 50 and 51 average 50.5 and show as 50.
            avgMark = (int)entries.Average(x => x.Entry.Entry.Mark);
            // These queries are deferred and run each time they are enumerated. Every student tied
            // on the lowest or highest mark is listed, not only one.
            lowestPerformers = entries
                .Where(x => x.Entry.Entry.Mark == minMark)
                .Select(x => x.Entry.Student);
            highestPerformers = entries
                .Where(x => x.Entry.Entry.Mark == maxMark)
                .Select(x => x.Entry.Student);
            // Casting to double before dividing avoids integer division. For example, 7 passes out
            // of 9 gives 77.78, which truncates to 77.
            passRate = (int)((double)entries.Where(x => x.Entry.Entry.IsPass).Count()
                / entries.Count() * 100);
            var symbols = entries.Select(y => y.Entry.Entry.Symbol)
                .Distinct();
            if (symbols is not null)
            {
                foreach (var symbol in symbols)
                {
                    // Each symbol's count rescans all entries, so the total work grows with
                    // symbols times entries.
                    grades.Add(new ExamAnalysis.Grade()
                    {
                        Count = entries.Count(x => x.Entry.Entry.Symbol == symbol),
                        Symbol = symbol
                    });
                }
            }
            // CompareTo is called on each Symbol, so symbols must not be null here.
            grades.Sort((x, y) => x.Symbol.CompareTo(y.Symbol));
            // Every entry belongs to exactly one distinct symbol, so this total equals the number
            // of entries.
            totalCount = grades.Sum(x => x.Count);
            // Reordering happens after the statistics are done and only changes the order of the
            // detail rows. The performer queries keep the sequence they were built on.
            entries = entries.OrderBy(x => x.Entry.Student.FullName);
        }
        StringBuilder sb = new StringBuilder();
        sb.AppendLine($"<h2>{Encode(klass.Name)}</h2>");
        sb.AppendLine($"<h3>{Encode(exam.Description)} Analysis</h3>");
        // The test table's header and body tags are written even when there are no tests, which
        // leaves an empty table.
        sb.AppendLine(@"<table border='1'>
                                    <thead>
                                        <tr>
                                            <th class=""text-center"">Work</th>
                                            <th class=""text-center"">Possible Mark</th>
                                            <th class=""text-center"">Date</th>
                                            <th class=""text-center"">Weight <br />(%)</th>
                                        </tr>
                                    </thead>
                                    <tbody>");
        if (examTests != null && examTests.Any())
        {
            foreach (var tr in examTests)
            {
                // Description is encoded, while PossibleMark, Date and Weight are written
                // directly. Dates use a day/month/year pattern such as 05/03/2024.
                sb.AppendLine($@"<tr>
                                            <td>{Encode(tr.Test.Description)}</td>
                                            <td class=""text-center"">{tr.Test.PossibleMark}</td>
                                            <td class=""text-center"">{tr.Test.Date:dd/MM/yyyy}</td>
                                            <td class=""text-center"">{tr.Weight}</td>
                                        </tr>");
            }
        }
        sb.AppendLine("</tbody>");
        sb.AppendLine("</table>");

        // The breakdown only appears when entries existed, because grades is filled only in that
        // case.
        if (grades.Any())
        {
            sb.AppendLine(@"<h4>Breakdown of Symbols</h4>
                                    <table border='1'>
                                        <thead>
                                            <tr>
                                                <th class=""text-center"">Symbol</th>
                                                <th class=""text-center"">Frequency</th>
                                            </tr>
                                        </thead>
                                     <tbody>");
            foreach (var grade in grades)
            {
                sb.AppendLine($@"<tr>
                                            <td class=""text-center"">{Encode(grade.Symbol)}</td>
                                            <td class=""text-center"">{grade.Count}</td>
                                        </tr>");
            }
            // The last row leaves the symbol cell blank and shows the total count, which equals
            // the number of students.
            sb.AppendLine($@"<tr>
                                        <td class=""text-center"">&nbsp;</td>
                                        <td class=""text-center"">{totalCount}</td>
                                    </tr>
                                </tbody>
                            </table>");
        }
        // The header has two rows. Student spans both rows, and each test and the Final group span
        // columns in the first row.
        sb.AppendLine(@"<h4>Performance Details</h4>
                                <table border='1'>
                                    <thead>
                                        <tr>
                                            <th rowspan=""2"" class=""text-center"">Student</th>");
        if (examTests is not null && examTests.Any())
        {
            foreach (var examTest in examTests)
            {
                // Each test spans two columns, matching the Mark and Weighted Mark pair written
                // for it in the second header row.
                sb.AppendLine($@"<th colspan=""2"" class=""text-center"">{Encode(examTest.Test.Description)}</th>");
            }
        }
        // Final spans three columns: Exam Mark, Symbol and Position.
        sb.AppendLine($@"<th colspan=""3"" class=""text-center"">Final</th>
                </tr>
                <tr>");
        if (examTests is not null && examTests.Any())
        {
            foreach (var examTest in examTests)
            {
                sb.AppendLine($@"<th class=""text-center"">Mark</th>
                            <th class=""text-center"">Weighted Mark</th>");
            }
        }
        sb.AppendLine(@"<th class=""text-center"">Exam Mark</th>
                            <th class=""text-center"">Symbol</th>
                            <th class=""text-center"">Position</th>
                        </tr>
                    </thead>
                    <tbody>");
        if (entries is not null && entries.Any())
        {
            foreach (var e in entries)
            {
                // The whole row is coloured by the entry's overall pass flag, not by any single
                // test.
                string c = e.Entry.Entry.IsPass ? "text-success" : "text-danger";
                sb.AppendLine($@"<tr class=""{c}"">
                        <td>{Encode(e.Entry.Student.FullName)}</td>");
                // The cells line up under the headers only when ExamMarks has exactly one item per
                // exam test, in the same order as examTests.
                foreach (var em in e.ExamMarks)
                {
                    sb.AppendLine($@"<td class=""text-center"">{em.Mark}</td>
                            <td class=""text-center"">{em.WeightedMark}</td>");
                }
                // Mark and Position are numbers written without encoding, and Symbol is encoded.
                sb.AppendLine($@"<td class=""text-center"">{e.Entry.Entry.Mark}</td>
                            <td class=""text-center"">{Encode(e.Entry.Entry.Symbol)}</td>
                            <td class=""text-center"">{e.Entry.Entry.Position}</td>
                        </tr>");
            }
        }
        // All four figures get a % sign. Lowest and Highest are the raw final marks, so the sign
        // fits only if marks are already percentages.
        sb.AppendLine($@"</tbody>
                    </table>
                    <h4>Performance Summary</h4>
                    <div class=""row"">
                        <div class=""col-md-6"">
                            <div class=""row"">
                                <div class=""col-6 text-end"">Pass Rate</div>
                                <div class=""col-6 fw-bold"">{passRate}%</div>
                            </div>
                        </div>
                    </div>
                    <div class=""row"">
                        <div class=""col-md-6"">
                            <div class=""row"">
                                <div class=""col-6 text-end"">Average</div>
                                <div class=""col-6 fw-bold"">{avgMark}%</div>
                            </div>
                        </div>
                    </div>
                    <div class=""row"">
                        <div class=""col-md-6"">
                            <div class=""row"">
                                <div class=""col-6 text-end"">Lowest</div>
                                <div class=""col-6 fw-bold"">{minMark}%</div>
                            </div>
                        </div>
                    </div>
                    <div class=""row"">
                        <div class=""col-md-6"">
                            <div class=""row"">
                                <div class=""col-6 text-end"">Highest</div>
                                <div class=""col-6 fw-bold"">{maxMark}%</div>
                            </div>
                        </div>
                    </div>");
        // Ties mean several names can be listed, one list item per student with their names
        // encoded.
        if (highestPerformers is not null && highestPerformers.Any())
        {
            sb.AppendLine(@"<div class=""row"">
                                        <div class=""col-md-6"">
                                            <div class=""row"">
                                                <div class=""col-6 text-end"">Highest Performers</div>
                                                <div class=""col-6 fw-bold"">
                                                    <ul class=""m-0 p-0"">");
            foreach (var student in highestPerformers)
            {
                sb.AppendLine($@"<li class=""m-0 p-0"">{Encode(student.FullName)}</li>");
            }
            sb.AppendLine(@"               </ul>
                                                    </div>
                                                </div>
                                            </div>
                                        </div>");
        }
        // Same layout as the highest performers, built from the students on the minimum mark.
        if (lowestPerformers is not null && lowestPerformers.Any())
        {
            sb.AppendLine(@"<div class=""row"">
                                        <div class=""col-md-6"">
                                            <div class=""row"">
                                                <div class=""col-6 text-end"">Lowest Performers</div>
                                                <div class=""col-6 fw-bold"">
                                                    <ul class=""m-0 p-0"">");
            foreach (var student in lowestPerformers)
            {
                sb.AppendLine($@"<li class=""m-0 p-0"">{Encode(student.FullName)}</li>");
            }
            sb.AppendLine(@"               </ul>
                                                    </div>
                                                </div>
                                            </div>
                                        </div>");

        }
        // The report replaces every "@body" placeholder in the template text.
        return MiscellaneousText.GetHtmlTemplate()
            .Replace("@body", sb.ToString());
    }
}
