/*
 * Drives the portal's home, class, register, meeting and news pages with bUnit against the
 * in-process school API set up by PortalTest. Tests check the rendered markup, and where a page
 * saves something they read it back through the client repositories. Most tests call LogInAsync
 * first so that pages reading State.Teacher have a teacher to show. Pages that take a class or
 * news ID are rendered without a log-in. Pages load asynchronously, so each first check waits with
 * WaitForAssertion and the shared Wait timeout, and later plain asserts read the settled markup.
 * One test edits the API's Db directly to show that a refresh picks up changes made outside the
 * portal.
 */
using AngleSharp.Dom;
using Bunit;
using MercuryClient.Repos;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Components;
using SchoolApi;
using TeacherPortal.Pages.HomePages;
using TeacherPortal.Pages.Klasses;
using TeacherPortal.Pages.Meetings;
using TeacherPortal.Pages.Registers;
using Attendance = AlrivelSchooling.Models.Enums.State;

namespace TeacherPortal.Tests;

/// <summary>
/// xUnit builds a new instance for every test, so each test gets its own PortalTest context and its
/// own WebApplicationFactory for the API.
/// </summary>
public class HomeTests : PortalTest
{
    [Fact]
    public async Task Index_WarnsASameAsIdPassword()
    {
        // T002's password equals its ID in PortalTest's password table, which is the case the
        // change-password warning is meant to catch.
        await LogInAsync("T002");
        var cut = Render<Pages.HomePages.Index>();

        cut.WaitForAssertion(() => Assert.Contains("You need to change your password", cut.Markup), Wait);
        // Waited for on its own because the register link can arrive in a later render than the
        // warning.
        cut.WaitForAssertion(() => Assert.Contains("href=\"/class-register/F3\"", cut.Markup), Wait);
        // This teacher is not shown the admin dashboard, so its absent-students block never
        // renders.
        Assert.DoesNotContain("Absent Students", cut.Markup);
    }

    [Fact]
    public async Task Index_ShowsAnAdminTheDashboardAndLinks()
    {
        await LogInAsync("T001");
        var cut = Render<Pages.HomePages.Index>();

        // Both conditions sit in one wait, so it ends only once the work link is present and the
        // register prompt is gone, that is, once the page has settled.
        cut.WaitForAssertion(() =>
        {
            Assert.Contains("href=\"/work/F1-MAT\"", cut.Markup);
            Assert.DoesNotContain("Mark your register", cut.Markup);
        }, Wait);
        // Markup is read once after the wait, and the counts below are expected from the API's
        // starting data: one absent student and three consultations.
        var markup = cut.Markup;
        Assert.Contains(">1</span> Absent Students", markup);
        Assert.Contains("href=\"tel:+265 999 100 02\"", markup);
        Assert.Contains(">3</span> Consultation(s)", markup);
        Assert.Contains("End of term exams timetable", markup);
        Assert.DoesNotContain("Sports Day results", markup);
        Assert.DoesNotContain("You need to change your password", markup);

        // The pop-up is opened and closed twice to show that it can be shown again after being
        // closed, not just the first time.
        for (var i = 0; i < 2; i++)
        {
            // Every ancestor div of the button also contains its text, and Last picks the
            // innermost div whose whole trimmed text is the label.
            cut.FindAll("div").Last(x => x.TextContent.Trim() == "Add Class Work").Click();
            cut.WaitForAssertion(() => Assert.Equal("Add Work", cut.Find(".pop h5").TextContent), Wait);
            cut.Find(".btn-close").Click();
            // Waits until no .pop is left, so the next pass starts from a closed pop-up.
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".pop")), Wait);
        }

        // These edits go straight into the API's Db and bypass the portal, so the page can only
        // see them after its Refresh Dashboard reload.
        var db = Api.Services.GetRequiredService<Db>();
        // Answering consultation 2 should drop the dashboard's count from 3 to 2.
        db.Consultations.Single(x => x.Id == 2).Answer = "Yes, from chapter two.";
        // Single throws unless exactly one absent entry exists for today, which makes the test's
        // data assumption explicit. Marking that entry present leaves no absentees.
        db.Registers.Single(x => x.Day == db.Today && x.State == Attendance.Absent).State = Attendance.Present;
        cut.FindAll("div").Last(x => x.TextContent.Trim() == "Refresh Dashboard").Click();
        cut.WaitForAssertion(() => Assert.Contains(">2</span> Consultation(s)", cut.Markup), Wait);
        // With no absentees left, the whole Absent Students block disappears instead of showing
        // zero.
        Assert.DoesNotContain("Absent Students", cut.Markup);
    }

    [Fact]
    public async Task Classes_ListsTheTeachersClassesWithLinks()
    {
        await LogInAsync("T001");
        var cut = Render<Classes>();

        // Teacher T001 teaches three classes, each rendered as a .klass element.
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll(".klass").Count), Wait);
        // Each class carries links to its students and its forecast grades.
        Assert.Contains("href=\"/class-students/F3-MAT\"", cut.Markup);
        Assert.Contains("href=\"/classes/forecast-grades/F1-BIO\"", cut.Markup);
        // A class that T001 does not teach is left out.
        Assert.DoesNotContain("Form 1 English", cut.Markup);
    }

    [Fact]
    public void ClassStudents_ShowsSexAndAge()
    {
        var cut = Render<ClassStudents>(p => p.Add(x => x.ID, "F1-MAT"));

        // The F1-MAT class has four students.
        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll("tbody tr").Count), Wait);
        var today = DateTime.Today;
        // The expected age is computed from today, so the test keeps holding as years pass. It is
        // the year difference, minus one while today is still before the birthday in the current
        // year. For example, a birth year 12 years back with the birthday still to come gives 11.
        var age = today.Year - 2012 - (today < new DateTime(today.Year, 3, 14) ? 1 : 0);
        // Only the first three cells are compared: name, sex and age.
        var cells = cut.FindAll("tbody tr")[0].QuerySelectorAll("td").Select(td => td.TextContent).ToList();
        Assert.Equal(["Chikondi Mwale", "Female", age.ToString()], cells.Take(3));
        Assert.Contains("href=\"/student-marks/S001/F1-MAT\"", cut.Markup);
    }

    [Fact]
    public async Task ViewRegister_ShowsARangeAndDeletesAnEntry()
    {
        await LogInAsync("T001");
        var cut = Render<ViewRegister>(p => p.Add(x => x.ClassId, "F1"));
        // The second row's register entry reads "A" before any range is chosen.
        cut.WaitForAssertion(() => Assert.Equal("A", cut.FindAll("tbody tr")[1].QuerySelector("td.entry").TextContent), Wait);

        // The third option from the end of the from-list becomes the range start. Its value is
        // also parsed later to read the same range back from the API.
        var from = cut.FindAll("#from option")[^3].GetAttribute("value");
        Do(cut, "#from", e => e.Change(from));
        Do(cut, "input[type=submit]", e => e.Click());
        // After submitting, the expected result is four header cells and twelve entries.
        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll("thead th").Count), Wait);
        Assert.Equal(12, cut.FindAll("td.entry").Count);

        // Clicking the first entry asks for confirmation, and the message box's primary button
        // confirms the delete.
        Do(cut, "td.entry", e => e.Click());
        Do(cut, ".message-box .btn-primary", e => e.Click());
        cut.WaitForAssertion(() => Assert.Equal(11, cut.FindAll("td.entry").Count), Wait);
        // Reading back over the same range proves the delete reached the API, not just the page.
        var saved = await Repo<ClientRegister>().GetRegistersAsync("F1", DateTime.Parse(from), DateTime.Today);
        Assert.Equal(11, saved.Count());
    }

    [Fact]
    public async Task ViewRegister_ShowsTheStudentsOfTheClassNavigatedTo()
    {
        await LogInAsync("T001");
        var cut = Render<ViewRegister>(p => p.Add(x => x.ClassId, "F1"));
        cut.WaitForAssertion(() => Assert.Contains("Chikondi Mwale", cut.Find("tbody").TextContent), Wait);

        // Re-rendering with another ClassId checks that the page reloads its students when the
        // parameter changes, not only on first load.
        cut.Render(p => p.Add(x => x.ClassId, "F3"));
        // Order makes the comparison independent of row order.
        cut.WaitForAssertion(() => Assert.Equal(["Chisomo Kamanga", "Limbani Chirwa", "Tamanda Gondwe", "Thokozani Zulu"],
            cut.FindAll("tbody tr td:first-child").Select(x => x.TextContent).Order()), Wait);
    }

    [Fact]
    public async Task MarkRegister_MarksOneStudentThenAllPresent()
    {
        await LogInAsync("T001");
        // The first day from GetAllAsync(true) is the day marked: its Id feeds the pop-up's day
        // select, and its RegDate bounds the read-back.
        var today = (await Repo<ClientDay>().GetAllAsync(true)).First();
        var cut = Render<ViewRegister>();
        Do(cut, "a.btn-info", e => e.Click());
        // Waits until the second select, the class list, has its options before any of the
        // pop-up's selects are changed.
        cut.WaitForAssertion(() => Assert.Contains("Form 3", cut.FindAll(".pop select")[1].TextContent), Wait);

        // The pop-up's selects are addressed by index: 0 is the day, 1 the class, 2 the student, 3
        // the state.
        Do(cut, ".pop select", e => e.Change(today.Id.ToString()));
        Do(cut, ".pop select", e => e.Change("F3"), 1);
        // Picking a class loads its students into the third select, so the test waits for them
        // before choosing one.
        cut.WaitForAssertion(() => Assert.Contains("Thokozani Zulu", cut.FindAll(".pop select")[2].TextContent), Wait);
        Do(cut, ".pop select", e => e.Change("S005"), 2);
        Do(cut, ".pop select", e => e.Change("Absent"), 3);
        Do(cut, ".pop input[value=Submit]", e => e.Click());
        cut.WaitForAssertion(() => Assert.Contains("Successfully added the register Thokozani Zulu", cut.Markup), Wait);
        // Mark All marks the class's remaining students present. The read-back shows the one
        // already marked Absent keeps that state.
        Do(cut, ".pop input[value='Mark All']", e => e.Click());
        cut.WaitForAssertion(() => Assert.Contains("Successfully marked all students as present.", cut.Markup), Wait);

        var saved = await Repo<ClientRegister>().GetRegistersAsync("F3", today.RegDate, today.RegDate);
        Assert.Equal(["S005:Absent", "S006:Present", "S007:Present", "S008:Present"],
            saved.Select(r => $"{r.StudentId}:{r.State}").Order());
    }

    [Fact]
    public async Task Meetings_ListsAddsEditsAndDeletes()
    {
        await LogInAsync("T001");
        var cut = Render<Meetings>();
        // Waits for the class select to be filled before choosing a class and submitting to list
        // its two meetings.
        cut.WaitForAssertion(() => Assert.Contains("Form 1 Mathematics", cut.Find("#class").TextContent), Wait);
        Do(cut, "#class", e => e.Change("F1-MAT"));
        Do(cut, "form", e => e.Submit());
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".card-title").Count), Wait);

        Do(cut, "a.btn-link", e => e.Click());
        cut.WaitForAssertion(() => Assert.Contains("Form 1 Mathematics", cut.Find(".pop #class").TextContent), Wait);
        // Each pair is a pop-up field id and its value. Only ids inside .pop are targeted, because
        // the page also has a #class outside the pop-up.
        foreach (var (id, value) in new[] { ("class", "F1-MAT"), ("topic", "Homework help"), ("board", "Teams"), ("date", "2027-02-01"),
            ("time", "16:00:00"), ("possible", "30"), ("ans", "https://teams.example/hw"), ("code", "hw1") })
            Do(cut, ".pop #" + id, e => e.Change(value));
        Do(cut, ".pop form", e => e.Submit());
        // After saving, the pop-up shows a message that must be acknowledged before it can be
        // closed.
        cut.WaitForElement(".message-box", Wait);
        Do(cut, ".message-box .btn-primary", e => e.Click());
        Do(cut, ".btn-close", e => e.Click());
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll(".card-title").Count), Wait);
        var added = (await Repo<ClientMeeting>().GetClassMeetingsAsync("F1-MAT")).Single(m => m.Topic == "Homework help");
        // The date and time fields combine into StartTime, "possible" becomes Duration, and "code"
        // becomes SecretCode.
        Assert.Equal((new DateTime(2027, 2, 1, 16, 0, 0), 30, "hw1"), (added.StartTime, added.Duration, added.SecretCode));

        // The first small info button edits meeting 1, whose current topic the pop-up loads.
        Do(cut, ".btn-info.btn-sm", e => e.Click());
        cut.WaitForAssertion(() => Assert.Equal("Fractions revision", cut.Find(".pop #topic").GetAttribute("value")), Wait);
        Do(cut, ".pop #topic", e => e.Change("Fractions recap"));
        Do(cut, ".pop form", e => e.Submit());
        cut.WaitForAssertion(() => Assert.Contains("successfully edited", cut.Markup), Wait);
        Assert.Equal("Fractions recap", (await Repo<ClientMeeting>().GetMeetingAsync(1)).Topic);

        // Deleting asks for confirmation. Once it is given, the list shrinks back to two and
        // meeting 1 can no longer be fetched.
        Do(cut, ".btn-danger.btn-sm", e => e.Click());
        Do(cut, ".message-box .btn-danger", e => e.Click());
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".card-title").Count), Wait);
        Assert.Null(await Repo<ClientMeeting>().GetMeetingAsync(1));
    }

    [Fact]
    public void NewsItem_ShowsTheBulletinWithPictureAndGallery()
    {
        // The news ID parameter is a long, so the literal needs the L suffix.
        var cut = Render<NewsItem>(p => p.Add(x => x.ID, 1L));

        cut.WaitForAssertion(() => Assert.Equal("Sports Day results", cut.Find("h4").TextContent), Wait);
        Assert.Contains("By Mr John Banda", cut.Markup);
        Assert.NotNull(cut.Find("img[alt='sports-day.png']"));
        Assert.Contains("Gallery", cut.Markup);
        // The gallery renders three card images.
        Assert.Equal(3, cut.FindAll("img.card-img-top").Count);
    }

    [Fact]
    public async Task MissingRecords_ComeBackNullAndShowNoData()
    {
        // Each repository returns null for an ID the API does not know, rather than throwing.
        Assert.Null(await Repo<ClientStudent>().GetStudentDtoAsync("nobody"));
        Assert.Null(await Repo<ClientNews>().GetNewsAsync(99));
        Assert.Null(await Repo<ClientNews>().GetNewsDtoAsync(99));
        Assert.Null(await Repo<ClientMeeting>().GetMeetingAsync(99));

        // The pages turn that null into their own no-data text.
        var news = Render<NewsItem>(p => p.Add(x => x.ID, 99L));
        news.WaitForAssertion(() => Assert.Contains("No news found.", news.Markup), Wait);
        var students = Render<ClassStudents>(p => p.Add(x => x.ID, "nobody"));
        students.WaitForAssertion(() => Assert.Contains("No students found.", students.Markup), Wait);
    }
}
