using AlrivelSchooling.PostDtos;
using Bunit;
using MercuryClient.Repos;
using TeacherPortal.Pages.HomePages;
using TeacherPortal.Pages.Klasses;
using TeacherPortal.Pages.Meetings;
using TeacherPortal.Pages.Registers;
using Attendance = AlrivelSchooling.Models.Enums.State;

namespace TeacherPortal.Tests;

public class HomeTests : PortalTest
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    [Fact]
    public async Task Index_WarnsASameAsIdPassword()
    {
        await LogInAsync("T002");
        var cut = Render<Pages.HomePages.Index>();

        cut.WaitForAssertion(() => Assert.Contains("You need to change your password", cut.Markup), Wait);
        cut.WaitForAssertion(() => Assert.Contains("href=\"/class-register/F3\"", cut.Markup), Wait);
        Assert.DoesNotContain("Absent Students", cut.Markup);
    }

    [Fact]
    public async Task Index_ShowsAnAdminTheDashboardAndLinks()
    {
        await LogInAsync("T001");
        var cut = Render<Pages.HomePages.Index>();

        cut.WaitForAssertion(() =>
        {
            Assert.Contains("href=\"/work/F1-MAT\"", cut.Markup);
            Assert.DoesNotContain("Mark your register", cut.Markup);
        }, Wait);
        var markup = cut.Markup;
        Assert.Contains("Tiyamike Banda", markup);
        Assert.Contains(">3</span> Consultation(s)", markup);
        Assert.Contains("End of term exams timetable", markup);
        Assert.DoesNotContain("Sports Day results", markup);
        Assert.DoesNotContain("You need to change your password", markup);
        Assert.DoesNotContain("Mark your register", markup);
    }

    [Fact]
    public async Task Classes_ListsTheTeachersClassesWithLinks()
    {
        await LogInAsync("T001");
        var cut = Render<Classes>();

        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll(".klass").Count), Wait);
        Assert.Contains("href=\"/class-students/F3-MAT\"", cut.Markup);
        Assert.Contains("href=\"/classes/forecast-grades/F1-BIO\"", cut.Markup);
        Assert.DoesNotContain("Form 1 English", cut.Markup);
    }

    [Fact]
    public void ClassStudents_ShowsSexAndAge()
    {
        var cut = Render<ClassStudents>(p => p.Add(x => x.ID, "F1-MAT"));

        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll("tbody tr").Count), Wait);
        var today = DateTime.Today;
        var age = today.Year - 2012 - (today < new DateTime(today.Year, 3, 14) ? 1 : 0);
        var cells = cut.FindAll("tbody tr")[0].QuerySelectorAll("td").Select(td => td.TextContent).ToList();
        Assert.Equal(["Chikondi Mwale", "Female", age.ToString()], cells.Take(3));
        Assert.Contains("href=\"/student-marks/S001/F1-MAT\"", cut.Markup);
    }

    [Fact]
    public async Task ViewRegister_ShowsARangeAndDeletesAnEntry()
    {
        await LogInAsync("T001");
        var cut = Render<ViewRegister>(p => p.Add(x => x.ClassId, "F1"));
        cut.WaitForAssertion(() => Assert.Equal("A", cut.FindAll("tbody tr")[1].QuerySelector("td.entry").TextContent), Wait);

        var from = cut.FindAll("#from option")[^3].GetAttribute("value");
        cut.Find("#from").Change(from);
        cut.Find("input[type=submit]").Click();
        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll("thead th").Count), Wait);
        Assert.Equal(12, cut.FindAll("td.entry").Count);

        cut.FindAll("td.entry")[0].Click();
        cut.Find(".message-box .btn-primary").Click();
        cut.WaitForAssertion(() => Assert.Equal(11, cut.FindAll("td.entry").Count), Wait);
        var saved = await Repo<ClientRegister>().GetRegistersAsync("F1", DateTime.Parse(from), DateTime.Today);
        Assert.Equal(11, saved.Count());
    }

    [Fact]
    public async Task MarkRegister_MarksOneStudentThenAllPresent()
    {
        await LogInAsync("T001");
        var cut = Render<ViewRegister>();
        cut.Find("a.btn-info").Click();
        cut.WaitForAssertion(() => Assert.True(cut.FindAll(".pop select")[0].QuerySelectorAll("option").Length > 1), Wait);
        var today = (await Repo<ClientDay>().GetAllAsync(true)).First();

        var mr = cut.FindComponent<MarkRegister>().Instance;
        var rp = (RegisterPost)typeof(MarkRegister).GetField("register", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(mr);
        var log = new List<string>();
        cut.FindAll(".pop select")[0].Change(today.Id.ToString());
        log.Add($"{rp.DayId} {rp.StudentId} {rp.State} {cut.FindAll(".pop select").Count}");
        cut.FindAll(".pop select")[1].Change("F3");
        log.Add($"{rp.DayId} {rp.StudentId} {rp.State}");
        cut.WaitForAssertion(() => Assert.Contains("Thokozani Zulu", cut.FindAll(".pop select")[2].TextContent), Wait);
        log.Add($"{rp.DayId} {rp.StudentId} {rp.State}");
        var el = cut.FindAll(".pop select")[2];
        log.Add(el.OuterHtml.Substring(0, 120));
        el.Change("S005");
        log.Add($"{rp.DayId} {rp.StudentId} {rp.State}");
        log.Add(cut.FindAll(".pop select")[2].OuterHtml.Substring(0, 120));
        cut.FindAll(".pop select")[3].Change("Absent");
        log.Add($"{rp.DayId} {rp.StudentId} {rp.State}");
        await Task.Delay(200);
        log.Add($"{rp.DayId} {rp.StudentId} {rp.State} {ReferenceEquals(rp, typeof(MarkRegister).GetField("register", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(mr))}");
        var rr = await Repo<ClientRegister>().AddAsync(rp);
        var ss = typeof(MarkRegister).GetField("students", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(mr) as IEnumerable<StudentPost>;
        Assert.Fail(string.Join(" | ", log) + $"{rp.DayId} {rp.StudentId} {rp.State} {today.Id} {rr.IsSuccess} {rr.Message} {string.Join(",", ss?.Select(x => x.Id) ?? [])}");
        cut.Find(".pop input[value=Submit]").Click();
        cut.WaitForAssertion(() => Assert.Contains("Successfully added the register", cut.Find(".pop .col-md-6.m-0").TextContent), Wait);
        cut.Find(".pop input[value='Mark All']").Click();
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
        cut.WaitForAssertion(() => Assert.Contains("Form 1 Mathematics", cut.Find("#class").TextContent), Wait);
        cut.Find("#class").Change("F1-MAT");
        cut.Find("form").Submit();
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".card-title").Count), Wait);

        cut.Find("a.btn-link").Click();
        cut.WaitForAssertion(() => Assert.Contains("Form 1 Mathematics", cut.Find(".pop #class").TextContent), Wait);
        cut.Find(".pop #class").Change("F1-MAT");
        cut.Find(".pop #topic").Change("Homework help");
        cut.Find(".pop #board").Change("Teams");
        cut.Find(".pop #date").Change("2027-02-01");
        cut.Find(".pop #time").Change("16:00:00");
        cut.Find(".pop #possible").Change("30");
        cut.Find(".pop #ans").Change("https://teams.example/hw");
        cut.Find(".pop #code").Change("hw1");
        cut.Find(".pop form").Submit();
        cut.WaitForAssertion(() => cut.Find(".message-box .btn-primary").Click(), Wait);
        cut.Find(".btn-close").Click();
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll(".card-title").Count), Wait);
        var added = (await Repo<ClientMeeting>().GetClassMeetingsAsync("F1-MAT")).Single(m => m.Topic == "Homework help");
        Assert.Equal(new DateTime(2027, 2, 1, 16, 0, 0), added.StartTime);
        Assert.Equal(30, added.Duration);

        cut.FindAll(".btn-info.btn-sm")[0].Click();
        cut.WaitForAssertion(() => Assert.Equal("Fractions revision", cut.Find(".pop #topic").GetAttribute("value")), Wait);
        cut.Find(".pop #topic").Change("Fractions recap");
        cut.Find(".pop form").Submit();
        cut.WaitForAssertion(() => Assert.Contains("successfully edited", cut.Markup), Wait);
        Assert.Equal("Fractions recap", (await Repo<ClientMeeting>().GetMeetingAsync(1)).Topic);

        cut.FindAll(".btn-danger.btn-sm")[0].Click();
        cut.Find(".message-box .btn-danger").Click();
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".card-title").Count), Wait);
        Assert.Null(await Repo<ClientMeeting>().GetMeetingAsync(1));
    }

    [Fact]
    public void NewsItem_ShowsTheBulletinWithPictureAndGallery()
    {
        var cut = Render<NewsItem>(p => p.Add(x => x.ID, 1L));

        cut.WaitForAssertion(() => Assert.Equal("Sports Day results", cut.Find("h4").TextContent), Wait);
        Assert.Contains("By Mr John Banda", cut.Markup);
        Assert.NotNull(cut.Find("img[alt='sports-day.png']"));
        Assert.Contains("Gallery", cut.Markup);
        Assert.Equal(3, cut.FindAll("img.card-img-top").Count);
    }

    [Fact]
    public async Task Registers_TodayMarkedAndAbsentsFollowTodaysEntries()
    {
        var reg = Repo<ClientRegister>();
        Assert.True(await reg.IsTodayMarkedAsync("T001"));
        Assert.False(await reg.IsTodayMarkedAsync("T002"));
        Assert.Equal(["S002"], (await reg.GetAbsentsAsync()).Select(s => s.Id));

        var today = (await Repo<ClientDay>().GetAllAsync(true)).First();
        await reg.MarkAllPresentAsync("F3", today.Id);
        await reg.AddAsync(new RegisterPost { DayId = today.Id, StudentId = "S002", State = Attendance.Present });

        Assert.True(await reg.IsTodayMarkedAsync("T002"));
        Assert.Empty(await reg.GetAbsentsAsync());
    }

    [Fact]
    public async Task MissingRecords_ComeBackNullAndShowNoData()
    {
        Assert.Null(await Repo<ClientStudent>().GetStudentDtoAsync("nobody"));
        Assert.Null(await Repo<ClientNews>().GetNewsAsync(99));
        Assert.Null(await Repo<ClientNews>().GetNewsDtoAsync(99));
        Assert.Null(await Repo<ClientMeeting>().GetMeetingAsync(99));

        var news = Render<NewsItem>(p => p.Add(x => x.ID, 99L));
        news.WaitForAssertion(() => Assert.Contains("No news found.", news.Markup), Wait);
        var students = Render<ClassStudents>(p => p.Add(x => x.ID, "nobody"));
        students.WaitForAssertion(() => Assert.Contains("No students found.", students.Markup), Wait);
    }
}
