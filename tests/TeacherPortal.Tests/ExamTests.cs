/*
 * Tests the exam pages (home links, paper weighting, analysis and report cards) by rendering them
 * with bUnit, picking options from selects that fill asynchronously, and checking the rendered
 * text or the stored data. Text turns markup into one line of words so a whole table row can be
 * matched as a phrase. Pick waits for an option before choosing it, which lets picks be chained in
 * the order each page loads its selects. Some tests log in as T002 or edit a mark first to set up
 * ties, and one disposes the API to force a failed load.
 */
using System.Text;
using System.Text.RegularExpressions;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using Bunit;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using TeacherPortal.Pages.Exams;
using ExamsHome = TeacherPortal.Pages.Exams.Exams;

namespace TeacherPortal.Tests;

public class ExamTests : PortalTest
{
    /// <summary>The text of some markup, tags dropped and spaces collapsed.</summary>
    private static string Text(string html) => Regex.Replace(Regex.Replace(html, "<[^>]+>", " "), @"\s+", " ");

    /// <summary>Waits for the option of the n-th select whose text holds <paramref name="text"/>, then picks it.</summary>
    private static void Pick<T>(IRenderedComponent<T> cut, int select, string text) where T : IComponent
    {
        // The option is chosen by its value, not its text, because Change sets the select's value.
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("select")[select].Children, o => o.TextContent.Contains(text)), Wait);
        var option = cut.FindAll("select")[select].Children.First(o => o.TextContent.Contains(text));
        cut.FindAll("select")[select].Change(option.GetAttribute("value"));
    }

    [Fact]
    public async Task ExamsHome_ShowsTilesAndBulkLinksPerFormForTheExamInProgress()
    {
        await LogInAsync("T001");
        var cut = Render<ExamsHome>();

        // Ten tile links are there right away, before any exam is picked.
        Assert.Equal(10, cut.FindAll(".thumb-item a").Count);
        Pick(cut, 0, "Annual Exam 2026/27");
        // The term 1 exam is not in the select; only the exam in progress is offered.
        Assert.DoesNotContain("End of Term 1 2026", cut.Find("select").TextContent);
        // Forms F1 and F3 each get a behaviour-notes and a teacher-remarks link built from exam id
        // 2 and the form.
        cut.WaitForAssertion(() => Assert.Equal(
            ["/exams/bulk-behaviour-notes/2/F1", "/exams/bulk-teacher-remarks/2/F1", "/exams/bulk-behaviour-notes/2/F3", "/exams/bulk-teacher-remarks/2/F3"],
            cut.FindAll("ul a").Select(a => a.GetAttribute("href"))), Wait);
    }

    /// <summary>Picks F1-MAT and the exam in progress, whose one paper (Annual exam paper 1, at 100) is listed.</summary>
    private IRenderedComponent<ExamPapers> RenderF1MathsPapers()
    {
        var cut = Render<ExamPapers>();
        Pick(cut, 0, "Form 1 Mathematics");
        // The third select, the works that can be added, fills once the class is picked; the exam
        // is picked after it.
        cut.WaitForAssertion(() => Assert.Contains("End of term 1 exam", cut.FindAll("select")[2].TextContent), Wait);
        Pick(cut, 1, "Annual Exam 2026/27");
        // The entity stays as "&nbsp;" because Text strips tags but does not decode entities.
        cut.WaitForAssertion(() => Assert.Contains("Annual exam paper 1 100 100 Total &nbsp; 100", Text(cut.Markup)), Wait);
        return cut;
    }

    private static void AddPaper(IRenderedComponent<ExamPapers> cut, string work, int weight)
    {
        // The small form only stages the paper; the save button stores the staged list.
        Pick(cut, 2, work);
        cut.Find("input[type=number]").Change(weight.ToString());
        cut.Find("form").Submit();
    }

    [Fact]
    public async Task ExamPapers_SavesThePickedPapersWithTheirWeights()
    {
        await LogInAsync("T001");
        var cut = RenderF1MathsPapers();

        // The danger button removes the listed paper, so the list is rebuilt with weights 60 and
        // 40, which add up to 100.
        cut.Find("button.btn-danger").Click();
        AddPaper(cut, "End of term 1 exam", 60);
        AddPaper(cut, "Annual exam paper 1", 40);
        cut.Find("button.btn-success").Click();

        cut.WaitForAssertion(() => Assert.Contains("All papers have been saved successfully.", cut.Markup), Wait);
        var papers = await Repo<ClientExamTest>().GetWorkAsync("F1-MAT", 2);
        Assert.Equal([("F1-MAT-20260330-Exam", 60), ("F1-MAT-20261130-Exam", 40)], papers.Select(p => (p.Test.Id, p.Weight)));
    }

    [Fact]
    public async Task ExamPapers_WeightsNotAddingUpTo100AreRefused()
    {
        await LogInAsync("T001");
        var cut = RenderF1MathsPapers();

        AddPaper(cut, "End of term 1 exam", 50);
        // Staging 50 next to the existing 100 gives 150, which the page refuses.
        cut.Find("button.btn-success").Click();

        cut.WaitForAssertion(() => Assert.Contains("The weights should add up to 100%, or they should be zero.", cut.Markup), Wait);
        // The repository also refuses a lone weight of 50 sent directly, so the rule holds outside
        // the page.
        var refused = await Repo<ClientExamTest>().AddAsync([new ExamTestPost { ExamId = 2, WorkId = "F1-MAT-20260330-Exam", Weight = 50 }]);
        Assert.False(refused.IsSuccess);
        var papers = await Repo<ClientExamTest>().GetWorkAsync("F1-MAT", 2);
        // The stored papers are unchanged: the one paper at 100.
        Assert.Equal([("F1-MAT-20261130-Exam", 100)], papers.Select(p => (p.Test.Id, p.Weight)));
    }

    [Fact]
    public async Task ExamPapers_AWorkMustBePickedBeforeItIsAdded()
    {
        await LogInAsync("T001");
        var cut = RenderF1MathsPapers();

        Pick(cut, 2, "End of term 1 exam");
        // Clearing the pick after making one leaves no work chosen when the form is submitted.
        cut.FindAll("select")[2].Change("");
        cut.Find("input[type=number]").Change("50");
        cut.Find("form").Submit();

        Assert.Equal("Select a work to add.", cut.Find("p.text-danger").TextContent);
        // Only the existing paper's remove button is there, so nothing was staged.
        Assert.Single(cut.FindAll("button.btn-danger"));
    }

    [Fact]
    public async Task ExamAnalysis_ShowsPapersSymbolsMarksPositionsSummaryAndPdf()
    {
        await LogInAsync("T001");
        var cut = Render<ExamAnalysis>();
        Pick(cut, 0, "Form 1 Mathematics");
        Pick(cut, 1, "End of Term 1 2026");

        // Each row gives name, marks, symbol and position, with positions ranked by mark: 74 first
        // and 35 fourth.
        cut.WaitForAssertion(() => Assert.Contains("Chikondi Mwale 74 74 74 B 1 Kondwani Phiri 62 62 62 C 2 " +
            "Mphatso Nkhoma 35 35 35 F 4 Tiyamike Banda 60 60 60 C 3", Text(cut.Markup)), Wait);
        var text = Text(cut.Markup);
        Assert.Contains("End of term 1 exam 100 30/03/2026 100", text);
        Assert.Contains("Symbol Frequency B 1 C 2 F 1 &nbsp; 4", text);
        // Pass rate 75% is 3 of 4 students; the average is (74+62+35+60)/4 = 57.75, shown as 57.
        Assert.Contains("Pass Rate 75% Average 57% Lowest 35% Highest 74% Highest Performers Chikondi Mwale Lowest Performers Mphatso Nkhoma", text);

        cut.Find("button.btn-outline-secondary").Click();
        cut.WaitForAssertion(() => cut.Find("embed"), Wait);
        // The embed's src is a data URL; the part after the comma is base64, and the decoded bytes
        // must start with %PDF.
        var pdf = Convert.FromBase64String(cut.Find("embed").GetAttribute("src").Split(',')[1]);
        Assert.StartsWith("%PDF", Encoding.Latin1.GetString(pdf));
    }

    [Fact]
    public async Task ExamAnalysisAndAnalyser_SummaryKeepsTiesAndIsClearedForAClassWithoutPapers()
    {
        await LogInAsync("T002");
        // Raising this mark to 88 ties it with the top score, so both students must be listed as
        // highest performers.
        await Repo<ClientMark>().EditAsync(new MarkPost { Id = 34, WorkId = "F1-ENG-20260330-Exam", StudentId = "S004", Score = 88 });
        var cut = Render<ExamAnalysis>();
        Pick(cut, 0, "Form 1 English");
        Pick(cut, 1, "End of Term 1 2026");

        // Average 70% is (88+88+46+59)/4 = 70.25, and 3 of 4 passing gives 75%.
        const string summary = "Pass Rate 75% Average 70% Lowest 46% Highest 88% Highest Performers Chikondi Mwale Kondwani Phiri Lowest Performers Mphatso Nkhoma";
        cut.WaitForAssertion(() => Assert.Contains(summary, Text(cut.Markup)), Wait);
        // Tied students share position 1, and the next mark, 59, takes position 3, not 2.
        Assert.Contains("Chikondi Mwale 88 88 88 A 1 Kondwani Phiri 88 88 88 A 1 Mphatso Nkhoma 46 46 46 F 4 Tiyamike Banda 59 59 59 D 3", Text(cut.Markup));
        // Analyser builds the summary straight from the repository data, with empty Exam and Class
        // objects, and must agree with the page.
        var html = Analyser.GetExamAnalysisHtml(await Repo<ClientSubjectComment>().GetAnalysisAsync("F1-ENG", 1),
            await Repo<ClientExamTest>().GetWorkAsync("F1-ENG", 1), new Exam(), new Class());
        Assert.Contains(summary, Text(html));

        Pick(cut, 0, "Form 3 English");
        cut.WaitForAssertion(() => Assert.Contains("Thokozani Zulu", cut.Markup), Wait);
        Pick(cut, 1, "Annual Exam 2026/27");
        // After switching to an exam with no papers for this class, the old mark row must go.
        cut.WaitForAssertion(() => Assert.DoesNotContain("Thokozani Zulu 70", Text(cut.Markup)), Wait);
        // With no papers the summary shows zeros and the performer lists are dropped.
        Assert.Contains("Pass Rate 0% Average 0% Lowest 0% Highest 0%", Text(cut.Markup));
        Assert.DoesNotContain("Performers", cut.Markup);
    }

    [Fact]
    public async Task ClassResults_ShowsEveryStudentsReportCard()
    {
        await LogInAsync("T001");
        var cut = Render<ClassResults>();
        Pick(cut, 0, "End of Term 1 2026");
        Pick(cut, 1, "Form 1");

        // One report card for each Form 1 student.
        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll("details").Count), Wait);
        var first = Text(cut.FindAll("details")[0].OuterHtml);
        Assert.Contains("Student: Chikondi Mwale Class: Form 1 Exam: End of Term 1 2026 Date: 03/04/2026", first);
        Assert.Contains("SUBJECT Mathematics MARK (%) 74 SYMBOL B POSITION 1", first);
        // The 84% average covers all the student's subjects, not only the Mathematics mark of 74.
        Assert.Contains("Average Mark: 84% Class Position: 1/4", first);
        Assert.Contains("Average Mark: 42% Class Position: 4/4", Text(cut.FindAll("details")[2].OuterHtml));
    }

    [Fact]
    public async Task ClassResults_LoadsWhenTheClassIsPickedFirstAndReloadsForAnotherExam()
    {
        await LogInAsync("T001");
        var cut = Render<ClassResults>();
        Pick(cut, 1, "Form 1");
        Pick(cut, 0, "End of Term 1 2026");
        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll("details").Count), Wait);

        // Changing the exam must reload the cards so that none from the earlier exam remain.
        Pick(cut, 0, "Annual Exam 2026/27");
        cut.WaitForAssertion(() => Assert.Contains("Exam: Annual Exam 2026/27", Text(cut.Markup)), Wait);
        Assert.DoesNotContain("Exam: End of Term 1 2026", Text(cut.Markup));
    }

    [Fact]
    public async Task ClassResults_AFailedLoadClearsTheBusyOverlay()
    {
        await LogInAsync("T001");
        var cut = Render<ClassResults>();
        Pick(cut, 0, "End of Term 1 2026");
        cut.WaitForAssertion(() => Assert.Contains("Form 1", cut.FindAll("select")[1].TextContent), Wait);
        // Disposing the API makes the next load fail; the overlay must still clear and the empty
        // message appear.
        Api.Dispose();
        Pick(cut, 1, "Form 1");

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".busy-overlay")), Wait);
        Assert.Contains("No report cards found.", cut.Markup);
    }

    [Fact]
    public async Task StudentResults_ShowsTheStudentsReportCard()
    {
        await LogInAsync("T001");
        var cut = Render<StudentResults>();
        Pick(cut, 0, "End of Term 1 2026");
        Pick(cut, 1, "Form 1");
        Pick(cut, 2, "Mphatso Nkhoma");

        cut.WaitForAssertion(() => Assert.Contains("Student: Mphatso Nkhoma", Text(cut.Markup)), Wait);
        var text = Text(cut.Markup);
        // The single student's card lists each subject with its mark, symbol and class position.
        Assert.Contains("SUBJECT Mathematics MARK (%) 35 SYMBOL F POSITION 4", text);
        Assert.Contains("SUBJECT English MARK (%) 46 SYMBOL F POSITION 4", text);
        Assert.Contains("Average Mark: 42% Class Position: 4/4", text);
    }
}
