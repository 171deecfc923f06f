/*
 * Tests the work and marks pages: forecast grades, a student's marks, adding, editing and deleting
 * works and marks, bulk and per-student mark entry, and the mark schedule. It also covers the
 * static pass, percentage and work-ID rules on Mark and Work. Pop-ups are reached with
 * FindComponent so waits see the pop-up's own renders, and each save is confirmed by reading it
 * back through the client repositories. A shared helper makes two failing saves, one to a path the
 * API does not serve and one after the API is disposed, and checks that both errors show while the
 * page keeps its input. The expected numbers rest on the data described above the class.
 */
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.PostDtos;
using AngleSharp.Html.Dom;
using Bunit;
using Bunit.TestDoubles;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using TeacherPortal.Pages.Klasses;
using W = TeacherPortal.Pages.Works;

namespace TeacherPortal.Tests;

// F1-MAT-20261207-Exercise (out of 20) has marks for S001 Chikondi Mwale 19 and S002 Tiyamike Banda 10 only;
// S002 has no mark in F1-ENG-20261012-Test. F1 is junior (pass 50%), F3 senior (pass 40%).
public class WorkTests : PortalTest
{
    /// <summary>
    /// The exercise whose marks the note above the class describes.
    /// </summary>
    private const string Circles = "F1-MAT-20261207-Exercise";

    /// <summary>
    /// Trimmed text of each cell in a table row.
    /// </summary>
    private static string[] Cells(AngleSharp.Dom.IElement row) => row.QuerySelectorAll("td").Select(d => d.TextContent.Trim()).ToArray();

    /// <summary>Closes the pop-up's success message, then the pop-up. Pop-ups are driven through their own
    /// component (FindComponent), which sees their renders after their own loads.</summary>
    private static void CloseSaved<T>(IRenderedComponent<T> cut) where T : IComponent
    {
        // Clicking inside the wait retries until the success message exists. Closing it comes
        // first, then the pop-up's close button.
        cut.WaitForAssertion(() => cut.Find(".message-box button").Click(), Wait);
        cut.Find(".btn-close").Click();
    }

    /// <summary>Waits for a page that navigates once its message is closed (no render to wait on).</summary>
    private async Task AssertNavigatedTo(string end)
    {
        var nav = Services.GetRequiredService<NavigationManager>();
        // Polls every 50 ms, up to 200 times (about 10 seconds), because navigation produces no
        // render to wait on. The final assert then reports the Uri if it never arrived.
        for (var i = 0; i < 200 && !nav.Uri.EndsWith(end); i++)
            await Task.Delay(50);
        Assert.EndsWith(end, nav.Uri);
    }

    /// <summary>Saves once to an address the API does not serve, then once with the API stopped: each failure is
    /// shown, the busy overlay goes, and the page stays with the marks entered for another try.</summary>
    private void AssertFailedSavesShownAndKept<T>(IRenderedComponent<T> cut) where T : IComponent
    {
        // An extra path segment on BaseUrl makes requests miss the API's routes; that failure
        // shows with the warning tone.
        State.BaseUrl += "nowhere/";
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => cut.Find(".message-box .tone-warning"), Wait);
        cut.Find(".message-box button").Click();

        // With the API disposed, the request cannot connect at all, and that failure shows with
        // the danger tone.
        Api.Dispose();
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => cut.Find(".message-box .tone-danger"), Wait);
        Assert.Empty(cut.FindAll(".busy-overlay"));
        // Empty navigation history means the page never moved away, so the entered marks are still
        // there.
        Assert.Empty(Services.GetRequiredService<BunitNavigationManager>().History);
    }

    [Fact]
    public void ForecastGrades_ShowsEachStudentsMarkSymbolAndPass()
    {
        var cut = Render<ForecastGrades>(p => p.Add(x => x.ID, "F3-BIO"));

        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll("tbody tr").Count), Wait);
        Assert.Equal("Form 3 Biology Students", cut.Find("h3").TextContent);
        // Each row is name, sex and two numbers, plus the last cell's class. F3 is senior with a
        // 40% pass, so 29 gets text-danger while 49 gets text-success.
        Assert.Equal(["Chisomo Kamanga Female 29 9 text-danger", "Limbani Chirwa Male 49 7 text-success",
            "Tamanda Gondwe Female 60 4 text-success", "Thokozani Zulu Male 76 1 text-success"],
            cut.FindAll("tbody tr").Select(r => string.Join(" ", Cells(r)) + " " + r.QuerySelector("td:last-child").ClassList.Last()));
    }

    [Fact]
    public async Task StudentMarks_ShowsTheRecordAnalysisAndGraph()
    {
        await LogInAsync();
        var cut = Render<StudentMarks>(p => p.Add(x => x.Student, "S003").Add(x => x.Class, "F1-MAT"));

        cut.WaitForAssertion(() => Assert.Equal(6, cut.FindAll("table.table-hover tbody tr").Count), Wait);
        Assert.Equal("Mphatso Nkhoma's Form 1 Mathematics Marks", cut.Find("h3").TextContent);
        var rows = cut.FindAll("table.table-hover tbody tr");
        // The newest row is the exercise that S003 has no mark for. Its score cell is empty and
        // the row is flagged as not passed.
        Assert.Equal(("07/12/2026", "", "text-danger"), (Cells(rows[0])[0], Cells(rows[0])[4], rows[0].ClassName));
        // 10 out of 20 is 50%, which meets the junior pass for F1, so the row gets text-success.
        Assert.Equal(["13/10/2025", "Number bases", "Exercise", "20", "10", "50", "Fair"], Cells(rows[5]));
        Assert.Equal("text-success", rows[5].ClassName);
        // Six rows but five marks: the unmarked work counts towards none of the figures, and only
        // the 50% mark passes.
        Assert.Equal(["Marks 5", "Passed 1", "Average (%) 40.2", "Highest (%) 50", "Lowest (%) 33", "Symbol F"],
            cut.FindAll("table.table-borderless tr").Select(r => string.Join(" ", Cells(r))));
        // The graph draws one circle per mark.
        Assert.Equal(5, cut.FindAll("svg circle").Count);
    }

    [Fact]
    public async Task Works_AddsEditsAndDeletesAWork()
    {
        await LogInAsync();
        var works = Repo<ClientWork>();
        var cut = Render<W.Works>(p => p.Add(x => x.Class, "F1-MAT"));
        // Works are grouped by year, newest year first, in summary elements.
        cut.WaitForAssertion(() => Assert.Equal(["2026", "2025"], cut.FindAll("summary").Select(s => s.TextContent)), Wait);

        cut.FindAll("a").First(a => a.TextContent.Contains("Add Work")).Click();
        var add = cut.FindComponent<W.AddWork>(); // its own renders: the pop-up reloads its class when shown
        add.WaitForAssertion(() => Assert.Equal("Form 1 Mathematics", add.Find(".pop input[disabled]").GetAttribute("value")), Wait);
        add.Find("#date").Change("2027-01-15");
        add.Find("#topic").Change("Probability");
        add.Find("#possible").Change("40");
        add.Find("#type").Change("Test");
        add.Find("#board").Change("MANEB");
        add.Find("input[type=submit]").Click();
        CloseSaved(add);
        // The new work's year becomes a new group at the front.
        cut.WaitForAssertion(() => Assert.Equal(["2027", "2026", "2025"], cut.FindAll("summary").Select(s => s.TextContent)), Wait);
        var work = (await works.GetWorkByClassAsync("F1-MAT")).Single(w => w.Description == "Probability");
        // The ID starts with class, date and type, followed by a further suffix.
        Assert.StartsWith("F1-MAT-20270115-Test-", work.Id);
        Assert.Equal((new DateTime(2027, 1, 15), 40, WorkType.Test, ExamBoard.MANEB), (work.Date, work.PossibleMark, work.Type, work.Board));

        // The first success button belongs to the newest work, the one just added.
        cut.Find("a.btn-success").Click(); // the newest work: Probability
        var edit = cut.FindComponent<W.EditWork>();
        // Changing inside the wait retries until the edit pop-up has loaded the field.
        edit.WaitForAssertion(() => edit.Find("#topic").Change("Probability trees"), Wait);
        edit.Find("input[type=submit]").Click();
        CloseSaved(edit);
        cut.WaitForAssertion(() => Assert.Contains("Probability trees", cut.Markup), Wait);
        Assert.Equal("Probability trees", (await works.GetWorkAsync(work.Id)).Description);

        // The first delete button is again the newest work's. The wait then expects it gone and
        // the added year's group with it.
        cut.Find("button.btn-danger").Click();
        cut.WaitForAssertion(() => cut.Find(".message-box button.btn-primary").Click(), Wait); // Yes
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("summary").Count), Wait);
        Assert.Null(await works.GetWorkAsync(work.Id));
    }

    [Fact]
    public async Task AddWorkAndEditWork_SaveOnTheFormsSubmitWhichABrowserHoldsBackWhileAFieldIsEmpty()
    {
        await LogInAsync();
        // Visible set to true shows the pop-up directly, as on the home page, where the class is
        // chosen in a select.
        var add = Render<W.AddWork>(p => p.Add(x => x.Visible, true)); // as on the home page: the class is picked
        add.WaitForAssertion(() => Assert.Contains("Form 1 Mathematics", add.Find("select").TextContent), Wait);
        // A blank WorkPost leaves the edit form's required fields empty.
        var edit = Render<W.EditWork>(p => p.Add(x => x.Work, new WorkPost()).Add(x => x.Visible, true));

        // A browser runs a submit button's click handler even when it then stops the submit for an empty required field.
        Assert.True(((IHtmlSelectElement)add.Find("select")).Validity.IsValueMissing);
        Assert.True(((IHtmlInputElement)add.Find("#topic")).Validity.IsValueMissing);
        // The submit buttons have no Blazor click handler, so saving depends on the form's submit,
        // which browser validation can stop.
        Assert.False(add.Find("input[type=submit]").HasAttribute("blazor:onclick"));
        Assert.False(edit.Find("input[type=submit]").HasAttribute("blazor:onclick"));
    }

    [Fact]
    public async Task Works_AddWorkReopensRightAfterItIsClosed()
    {
        await LogInAsync();
        var cut = Render<W.Works>(p => p.Add(x => x.Class, "F1-MAT"));
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("summary").Count), Wait);
        AngleSharp.Dom.IElement AddLink() => cut.FindAll("a").First(a => a.TextContent.Contains("Add Work"));
        AddLink().Click();
        cut.WaitForAssertion(() => cut.Find(".pop"), Wait);

        // Closing and reopening happen in one renderer step, before the page has reloaded its
        // work. The pop-up must still open with its title.
        cut.InvokeAsync(() => { cut.Find(".btn-close").Click(); AddLink().Click(); }).Wait(); // before the page has reloaded its work
        cut.WaitForAssertion(() => Assert.Equal("Add Work", cut.Find(".pop h5").TextContent), Wait);
    }

    [Fact]
    public async Task WorkMarks_AddsEditsAndDeletesAMark()
    {
        await LogInAsync();
        var marks = Repo<ClientMark>();
        var cut = Render<W.WorkMarks>(p => p.Add(x => x.ID, Circles));
        // Before any change, only the two students with marks on the exercise are listed.
        cut.WaitForAssertion(() => Assert.Equal(["Chikondi Mwale", "Tiyamike Banda"], cut.FindAll("tbody tr").Select(r => Cells(r)[0])), Wait);

        cut.Find("button.btn-primary").Click(); // Add Mark
        var add = cut.FindComponent<W.AddMark>();
        // The add pop-up's select offers students who have no mark yet, so the test waits for them
        // to load.
        add.WaitForAssertion(() => Assert.Contains("Mphatso Nkhoma", add.Find("select").TextContent), Wait);
        add.Find("select").Change("S003");
        add.Find("input[type=number]").Change("15");
        add.Find("input[placeholder=Comment]").Change("Good effort");
        add.Find("form").Submit();
        CloseSaved(add);
        // The new mark appears as the second row, with its score and comment.
        cut.WaitForAssertion(() => Assert.Equal(["Mphatso Nkhoma", "15", "Good effort"], Cells(cut.FindAll("tbody tr")[1]).Take(3)), Wait);
        // The new mark's ID is kept to fetch and delete that mark later.
        var id = (await marks.GetMarksAsync(Circles)).Single(m => m.StudentId == "S003").Id;

        cut.FindAll("tbody tr")[1].QuerySelector("button[title=Edit]").Click();
        var edit = cut.FindComponent<W.EditMark>();
        edit.WaitForAssertion(() => Assert.Equal("15", edit.Find("input[type=number]").GetAttribute("value")), Wait);
        edit.Find("input[type=number]").Change("12");
        edit.Find("input[placeholder=Comment]").Change("Rechecked");
        edit.Find("form").Submit();
        CloseSaved(edit);
        cut.WaitForAssertion(() => Assert.Contains("Rechecked", cut.Markup), Wait);
        var mark = await marks.GetMarkAsync(id);
        Assert.Equal((12, "Rechecked"), (mark.Score, mark.Comment));

        cut.FindAll("tbody tr")[1].QuerySelector("button[title=Delete]").Click();
        cut.WaitForAssertion(() => cut.Find(".message-box button.btn-primary").Click(), Wait); // Yes
        // Deleting removes the row and the mark, so the list is back to two.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tbody tr").Count), Wait);
        Assert.Null(await marks.GetMarkAsync(id));
    }

    [Fact]
    public async Task AddBulkMarks_SavesTheMarksEntered()
    {
        var cut = Render<W.AddBulkMarks>(p => p.Add(x => x.WorkId, Circles));
        // The bulk form lists only the two students without a mark on the exercise.
        cut.WaitForAssertion(() => Assert.Equal(["Kondwani Phiri", "Mphatso Nkhoma"], cut.FindAll(".report-entry").Select(x => x.TextContent)), Wait);

        // Only the first student gets a score. The second is left blank and must not be saved.
        cut.FindAll("form input[type=number]")[0].Change("18");
        cut.FindAll("form input[type=text]")[0].Change("Well done");
        cut.Find("form").Submit();
        // Closing the success message is what triggers the navigation checked next.
        cut.WaitForAssertion(() => cut.Find(".message-box button").Click(), Wait);

        await AssertNavigatedTo("/marks/" + Circles);
        var mark = (await Repo<ClientMark>().GetMarksAsync(Circles)).Single(m => m.StudentId == "S004");
        Assert.Equal((18, "Well done"), (mark.Score, mark.Comment));
        // The blank student still appears among those without marks, so no empty mark was stored.
        Assert.Equal("S003", Assert.Single(await Repo<ClientMark>().GetStudentsWithoutMarksAsync(Circles)).Student.Id); // left blank: not saved
    }

    [Fact]
    public void AddBulkMarks_AFailedSaveIsShownAndKeepsThePage()
    {
        var cut = Render<W.AddBulkMarks>(p => p.Add(x => x.WorkId, Circles));
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".report-entry").Count), Wait);
        cut.FindAll("form input[type=number]")[0].Change("18");

        AssertFailedSavesShownAndKept(cut);
    }

    [Fact]
    public async Task AddStudentMarks_SavesTheMarksOfTheWorksLacking()
    {
        var cut = Render<W.AddStudentMarks>(p => p.Add(x => x.StudentId, "S002").Add(x => x.ClassId, "F1-ENG"));
        // S002 lacks a mark on only one F1-ENG work, whose date, topic and possible mark form its
        // entry.
        cut.WaitForAssertion(() => Assert.Equal(["12/10/2026", "Comprehension", "50"], cut.FindAll(".report-entry").Select(x => x.TextContent)), Wait);

        cut.Find("form input[type=number]").Change("41");
        cut.Find("form input[type=text]").Change("Much better");
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => cut.Find(".message-box button").Click(), Wait);

        await AssertNavigatedTo("/student-marks/S002/F1-ENG");
        var mark = (await Repo<ClientMark>().GetMarksAsync("F1-ENG", "S002")).Single(m => m.WorkId == "F1-ENG-20261012-Test");
        Assert.Equal((41, "Much better"), (mark.Score, mark.Comment));
    }

    [Fact]
    public async Task AddStudentMarks_SavesNoMarkForAWorkLeftBlank()
    {
        // A second work is added first, so the page lists two works for the student.
        var essay = new WorkPost { Id = "F1-ENG-20261201-Exercise", ClassId = "F1-ENG", Date = new DateTime(2026, 12, 1), Description = "Essay", PossibleMark = 20 };
        await Repo<ClientWork>().AddAsync(essay);
        var cut = Render<W.AddStudentMarks>(p => p.Add(x => x.StudentId, "S002").Add(x => x.ClassId, "F1-ENG"));
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("form input[type=number]").Count), Wait);

        cut.FindAll("form input[type=number]")[1].Change("41"); // the test; the essay is left blank
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => cut.Find(".message-box .tone-success"), Wait);

        var marks = await Repo<ClientMark>().GetMarksAsync("F1-ENG", "S002");
        Assert.Contains(marks, m => m.WorkId == "F1-ENG-20261012-Test");
        // A score was entered for the test and saved; the essay left blank gets no mark.
        Assert.DoesNotContain(marks, m => m.WorkId == essay.Id);
    }

    [Fact]
    public void AddStudentMarks_AFailedSaveIsShownAndKeepsThePage()
    {
        var cut = Render<W.AddStudentMarks>(p => p.Add(x => x.StudentId, "S002").Add(x => x.ClassId, "F1-ENG"));
        // Waits for the single input of the one work lacking a mark before entering it.
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("form input[type=number]")), Wait);
        cut.Find("form input[type=number]").Change("41");

        AssertFailedSavesShownAndKept(cut);
    }

    [Fact]
    public async Task MarkSchedule_ShowsTheWorksAndMarksWithTheLevelsPass()
    {
        await LogInAsync();
        var cut = Render<W.MarkSchedule>();
        // The select must have its four options before a class is picked.
        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll("option").Count), Wait);

        cut.Find("select").Change("F3-MAT");
        cut.Find("#from").Change("2026-02-01");
        cut.Find("#to").Change("2026-03-31");
        cut.Find("form").Submit();

        // The schedule shows one row for each of the four F3 students.
        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll("table.table-bordered tbody tr").Count), Wait);
        Assert.Equal(["Assignments 1", "Exams 1"], cut.FindAll(".card tr").Select(r => string.Join(" ", Cells(r))));
        // Each header row lists one property across both works, giving one column per work. The
        // last row labels the student column.
        Assert.Equal(["Topic|Statistics project|End of term 1 exam", "Type|Assignment|Exam", "Date|09/02/2026|30/03/2026",
            "Possible Mark|30|100", "Highest Mark|27|82", "Lowest Mark|13|24", "Average Mark|18.8|55", "Student||"],
            cut.FindAll("thead tr").Select(r => string.Join("|", r.QuerySelectorAll("th").Select(h => h.TextContent))));
        var chisomo = cut.FindAll("table.table-bordered tbody tr").Single(r => Cells(r)[0] == "Chisomo Kamanga").QuerySelectorAll("td");
        Assert.Equal(("13", "text-success"), (chisomo[1].TextContent, chisomo[1].ClassList.Last())); // 43%: a senior pass
        // 24 out of 100 is 24%, below the senior 40% pass, so this mark gets text-danger.
        Assert.Equal(("24", "text-danger"), (chisomo[2].TextContent, chisomo[2].ClassList.Last()));
    }

    [Fact]
    public void IsPass_FromFiftyPercentAtJuniorAndFortyAtSenior()
    {
        // 49.9 falls short of the junior 50%, while exactly 40 counts at senior, so the threshold
        // itself is a pass.
        Assert.False(Mark.IsPass(49.9, FormLevel.Junior));
        Assert.True(Mark.IsPass(40, FormLevel.Senior));
    }

    [Theory]
    [InlineData(10, 0, null)]
    [InlineData(2, 3, 67)] // rounded, not cut
    public void GetPercentage_IsTheRoundedShareOrNull(int? score, int? possible, int? percentage) =>
        Assert.Equal(percentage, Mark.GetPercentage(score, possible));

    [Fact]
    public void GenerateWorkId_NamesTheClassDateTypeAndMoment()
    {
        var post = new WorkPost { ClassId = "F1-MAT", Date = new DateTime(2026, 1, 15), Type = WorkType.Test };
        var id = Work.GenerateWorkId(post);
        // The pause makes the second ID come a moment later, and that ID must differ from the
        // first.
        Thread.Sleep(5);

        // Class, date as yyyyMMdd, type, then exactly nine digits.
        Assert.Matches(@"^F1-MAT-20260115-Test-\d{9}$", id);
        Assert.NotEqual(id, Work.GenerateWorkId(post)); // the same class, date and type a moment later
    }
}
