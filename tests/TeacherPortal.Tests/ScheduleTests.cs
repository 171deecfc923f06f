/*
 * Covers the portal's time-based pages: the weekly timetable and its PDF, the period notifier,
 * ratings, the timesheet and its time-change requests, and the profile and assessment history.
 * Checks that depend on the clock either build their expectations from DateTime.Today or Now, or
 * set State.TableEntries and the API's Db directly so the page sees known data. The notifier polls
 * about once a second, so those tests wait with real delays rather than render waits. Cell text is
 * compared as TextContent, which joins child nodes with no separators.
 */
using System.Text;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.Timetable.Models;
using Bunit;
using Microsoft.AspNetCore.Components;
using SchoolApi;
using TeacherPortal.Pages.HomePages.Timesheets;
using TeacherPortal.Pages.HomePages.Timetables;
using TeacherPortal.Pages.ProfilePages;

namespace TeacherPortal.Tests;

public class ScheduleTests : PortalTest
{
    [Fact]
    public async Task Timetable_ShowsTheWeekAndTheLoads()
    {
        await LogInAsync("T001");
        var cut = Render<TeacherTimetable>();

        cut.WaitForAssertion(() => Assert.Equal("Mr J. Banda Timetable", cut.Find("h3").TextContent), Wait);
        var cells = cut.FindAll(".detail-entry");
        // The grid has five days of nine periods, 45 cells, so cells[44] is Friday's ninth period.
        Assert.Equal(5 * 9, cells.Count);
        Assert.Equal("Monday1Starts: 07:30MAT T001 Ends: 08:10", cells[0].TextContent.Trim());
        Assert.Equal("Monday4Starts: 09:30BreakEnds: 10:30", cells[3].TextContent.Trim());
        // An empty period renders a non-breaking space where the allocation would be.
        Assert.Equal("Friday9Starts: 13:10\u00a0Ends: 13:50", cells[44].TextContent.Trim());
        Assert.Contains("Produce PDF", cut.Markup);
        var loads = cut.FindAll("tbody tr").Select(x => x.TextContent).ToList();
        // Each load row's cells run together with no separators, so the class name and the number
        // after it read as one.
        Assert.Equal(["MAT F1MATForm 112", "MAT F3MATForm 311", "BIO F1BIOForm 111"], loads);
    }

    [Fact]
    public async Task Timetable_ProducesThePdf()
    {
        await LogInAsync("T001");
        var cut = Render<TeacherTimetable>();

        // The click sits inside the wait so it is retried until the button has rendered.
        cut.WaitForAssertion(() => cut.Find("button.btn-outline-secondary").Click(), Wait);
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("embed")), Wait);
        var src = cut.Find("embed").GetAttribute("src");
        // The embed's src is a data URL. Everything after the first comma is Base64, and Latin1
        // maps each byte to one character so the PDF's text can be searched.
        var pdf = Encoding.Latin1.GetString(Convert.FromBase64String(src[(src.IndexOf(',') + 1)..]));
        Assert.StartsWith("%PDF", pdf);
        Assert.Contains("Mr J. Banda Timetable", pdf);
        Assert.Contains("Mathematics Form 1", pdf);
        // The download name is built from the teacher's ID.
        Assert.Equal("T001 Timetable.pdf", cut.Find("a[download]").GetAttribute("download"));
    }

    [Theory]
    [InlineData(0, 1, "Form 1 Mathematics")] // today, the period started a minute ago
    [InlineData(0, 3, "Free as the Wind")]   // today, the 2-minute period is over
    [InlineData(1, 1, "Free as the Wind")]   // the period is at this time tomorrow
    public async Task PeriodNotifier_ShowsTheCurrentPeriod(int daysOn, int minutesAgo, string shown)
    {
        await LogInAsync("T001");
        // A two-minute period makes the cases exact: started 1 minute ago is still running, and 3
        // minutes ago is over.
        Api.Services.GetRequiredService<Db>().TableOrganisation.PeriodLength = 2;
        var now = DateTime.Now;
        // Maps System.DayOfWeek to the app's DayofWeek enum by name, shifted by daysOn.
        var day = Enum.Parse<DayofWeek>(now.AddDays(daysOn).DayOfWeek.ToString());
        // A single entry for that day, starting minutesAgo before now, is all the notifier has to
        // choose from.
        State.TableEntries = [new DayEntry { Day = day, Entries = [new EntryDto
        {
            Day = day,
            Period = new Period { Id = 1, StartTime = now.AddMinutes(-minutesAgo) },
            Allocation = new Allocation { ClassId = "F1", SubjectId = "MAT", TeacherId = "T001" }
        }] }];
        var cut = Render<PeriodNotifier>();

        cut.WaitForAssertion(() => Assert.Contains("Produce PDF", cut.Markup), Wait);
        await Task.Delay(1500); // the notifier checks the time every second
        cut.Find("button").Click();
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("embed")), Wait);
        // The text shown is the period's class and subject, or the free-period text when no period
        // covers this moment.
        Assert.Equal(shown, cut.Find(".col-md-6 div").TextContent.Trim());
    }

    [Fact]
    public async Task PeriodNotifier_StopsCheckingWhenLeft()
    {
        await LogInAsync("T001");
        var checks = 0;
        // Where is lazy, so every enumeration of TableEntries increments checks, which counts how
        // often the notifier reads its entries.
        State.TableEntries = new[] { new DayEntry() }.Where(_ => ++checks > 0);
        var cut = Render<PeriodNotifier>();

        // Polls in 100 ms steps, for up to the 10-second Wait, until the first check is seen.
        for (var seconds = 0.0; checks == 0 && seconds < Wait.TotalSeconds; seconds += 0.1)
            await Task.Delay(100); // the notifier checks the time every second
        Assert.True(checks > 0);
        // A second parameter set happens before disposal, so any timer it starts must also stop
        // when the page is left.
        await cut.InvokeAsync(() => cut.Instance.SetParametersAsync(ParameterView.Empty)); // its parameters are set again
        await DisposeComponentsAsync(); // the teacher leaves the page
        // The short pause lets a check that was already running finish before the count is taken.
        await Task.Delay(100);
        var seen = checks;
        await Task.Delay(1500);
        // No new checks in 1.5 seconds, more than one polling interval, shows that the polling
        // stopped.
        Assert.Equal(seen, checks);
    }

    [Fact]
    public void GetDayofWeek_MapsEveryDay()
    {
        // Every System.DayOfWeek value must map to the app enum value of the same name.
        foreach (var day in Enum.GetValues<DayOfWeek>())
            Assert.Equal(day.ToString(), day.GetDayofWeek().ToString());
    }

    [Theory]
    [InlineData(null, -1)]
    [InlineData(3.8, 3)] // stars are whole points of the score
    [InlineData(0.5, 1)] // a score under one still shows a star
    public void RatingViewer_ShowsAStarAPoint(double? score, int stars)
    {
        var cut = Render<RatingViewer>(p => p.Add(x => x.Score, score));

        // -1 marks the null-score case, where the viewer renders no markup at all.
        if (stars < 0)
            Assert.Empty(cut.Markup);
        else
            Assert.Equal(stars, cut.FindAll(".fs-5 span").Count);
    }

    [Fact]
    public async Task Timesheet_ShowsTheClockInsAndOuts()
    {
        await LogInAsync("T001");
        var cut = Render<Logs>();

        cut.WaitForAssertion(() => Assert.Equal(8, cut.FindAll("tbody tr").Count), Wait);
        var rows = cut.FindAll("tbody tr").Select(x => x.TextContent).ToList();
        // Today's row for T001 has a clock-in but no clock-out, so only one time follows the date.
        Assert.Equal(DateTime.Today.ToString("ddd dd MMM yyyy") + "07:15", rows[0]);
        Assert.Equal("Tue 01 Dec 202607:2016:30", rows[^1]);
        // Without a clock-out, only the clock-in request (type 0) is offered. T002, clocked out
        // today, gets both types.
        Assert.Contains("/timesheet/request-time/0", cut.Markup);
        Assert.DoesNotContain("/timesheet/request-time/1", cut.Markup);

        // Logging in again replaces State.Teacher, so the second render shows T002's timesheet.
        await LogInAsync("T002");
        cut = Render<Logs>();
        cut.WaitForAssertion(() => Assert.Contains(DateTime.Today.ToString("ddd dd MMM yyyy") + "07:3016:30", cut.Find("tbody tr").TextContent), Wait);
        Assert.Contains("/timesheet/request-time/0", cut.Markup);
        Assert.Contains("/timesheet/request-time/1", cut.Markup);
    }

    [Theory]
    [InlineData(0, "7:15", 7, 0)]
    [InlineData(1, "16:40", 16, 5)]
    public async Task RequestTime_StoresTheRequestedTime(int type, string current, int hour, int min)
    {
        await LogInAsync("T001");
        var db = Api.Services.GetRequiredService<Db>();
        // Single fails unless T001 has exactly one register for today.
        var register = db.TimeRegisters.Single(x => x.TeacherId == "T001" && x.ClockIn.Date == DateTime.Today);
        // A clock-out is set so the type 1 case has a current time to show.
        register.ClockOut = DateTime.Today.AddHours(16).AddMinutes(40);
        var cut = Render<RequestTime>(p => p.Add(x => x.Type, type));

        // Hour and minute come from two selects. The hour has no leading zero, so the clock-in
        // reads "7:15".
        cut.WaitForAssertion(() => Assert.Equal(current, cut.FindAll("select")[0].GetAttribute("value") + ":" + cut.FindAll("select")[1].GetAttribute("value")), Wait);
        cut.FindAll("select")[0].Change(hour.ToString());
        cut.FindAll("select")[1].Change(min.ToString());
        cut.Find("form").Submit();

        cut.WaitForAssertion(() => Assert.Contains("Request time successfully sent.", cut.Markup), Wait);
        // Exactly one request must exist, tied to today's register. For example, type 1 with 16
        // and 5 stores today at 16:05.
        var request = Assert.Single(db.TimeRequests);
        Assert.Equal(register.Id, request.RegisterId);
        Assert.Equal(DateTime.Today.AddHours(hour).AddMinutes(min), request.Time);
    }

    [Fact]
    public async Task Profile_ShowsEducationAndEmployment()
    {
        await LogInAsync("T001");
        var cut = Render<Profiles>();

        // Two tables, one for education and one for employment.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("table").Count), Wait);
        Assert.Equal(["Education", "Employment"], cut.FindAll("h4").Select(x => x.TextContent));
        var rows = cut.FindAll("tbody tr").Select(x => x.TextContent).ToList();
        Assert.Equal("Bachelor of Education (Mathematics)University of Malawi, Chancellor CollegeSep 2004Jul 2008", rows[0]);
        Assert.Equal("Malawi School Certificate of EducationBlantyre Secondary SchoolJan 2000Dec 2003", rows[1]);
        Assert.Equal("Head of SciencesHarbor Vale SchoolSep 2015Present", rows[2]);
        // Four rows in all: two education entries come first, then employment.
        Assert.Equal(4, rows.Count);
    }

    [Fact]
    public async Task Assessments_ShowsTheHistoryNewestFirst()
    {
        await LogInAsync("T002");
        var cut = Render<Assessments>();

        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll("tbody tr").Count), Wait);
        // Each row's cells are joined with "|" so date, comment and score can be compared as one
        // string.
        var rows = cut.FindAll("tbody tr").Select(x => string.Join("|", x.QuerySelectorAll("td").Select(y => y.TextContent))).ToList();
        // The newest assessment comes first and the oldest of the three last.
        Assert.Equal("29 Jul 2026|Give more written work.|3.2", rows[0]);
        Assert.Equal("03 Dec 2025|Lessons start late.|3.0", rows[2]);
    }
}
