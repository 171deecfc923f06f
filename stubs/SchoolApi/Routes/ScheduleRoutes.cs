// Part of the school API stand-in: timetable, timesheet, profile and assessment routes.
using System.Net;
using System.Text;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.Timetable.Models;

namespace SchoolApi.Routes;

public static class ScheduleRoutes
{
    public static void MapScheduleRoutes(this IEndpointRouteBuilder api)
    {
        var db = api.ServiceProvider.GetRequiredService<Db>();

        api.MapGet("timetable/entries/{type}/{id}", (TypeOfTable type, string id) =>
            Found(Entries(db, x => type == TypeOfTable.Teacher ? x.TeacherId == id : x.ClassId == id)));
        api.MapGet("timetable/periods", () => Found(db.Periods));
        api.MapGet("timetable/classes", () => Found(db.TableClasses));
        api.MapGet("timetable/subjects", () => Found(db.TableSubjects));
        api.MapGet("timetable/organisation", () => db.TableOrganisation);
        api.MapGet("timetable/teachers/{id}/loads", (string id) =>
        {
            var teacher = db.TableTeachers.FirstOrDefault(x => x.Id == id);
            if (teacher is null)
                return Results.NotFound();
            var loads = Entries(db, x => x.TeacherId == id).SelectMany(x => x.Entries)
                .GroupBy(x => x.Allocation)
                .Select(x => new AllocationLoad { Allocation = x.Key, Periods = x.Count() });
            return Results.Ok(new TeacherLoad { Teacher = teacher, Loads = loads.ToList() });
        });
        api.MapGet("timetable/teachers/{id}/html", (string id) =>
        {
            var teacher = db.TableTeachers.FirstOrDefault(x => x.Id == id);
            return teacher is null ? Results.NotFound() : Results.Json(TeacherHtml(db, teacher));
        });

        api.MapGet("timesheets/{teacherId}/today", (string teacherId) =>
            db.TimeRegisters.FirstOrDefault(x => x.TeacherId == teacherId && x.ClockIn.Date == DateTime.Today) is { } register
                ? Results.Ok(register) : Results.NotFound());
        api.MapGet("timesheets/{teacherId}", (string teacherId) =>
            Found(db.TimeRegisters.Where(x => x.TeacherId == teacherId).OrderByDescending(x => x.ClockIn)));
        api.MapPost("timesheets/requests", (TimeRequestPost request) =>
        {
            if (db.TimeRegisters.All(x => x.Id != request.RegisterId))
                return Results.NotFound();
            db.TimeRequests.Add(request);
            return Results.Ok();
        });

        api.MapGet("profiles/{teacherId}", (string teacherId) => Found(db.Profiles.Where(x => x.Teacher?.Id == teacherId)));

        api.MapGet("assessments/{teacherId}", (string teacherId) =>
            Found(db.Assessments.Where(x => x.TeacherId == teacherId).OrderBy(x => x.Date)));
        api.MapGet("assessments/{teacherId}/score", (string teacherId) =>
        {
            var scores = db.Assessments.Where(x => x.TeacherId == teacherId).Select(x => x.Score).ToList();
            return scores.Count == 0 ? Results.NotFound() : Results.Ok(Math.Round(scores.Average(), 2));
        });
    }

    private static IResult Found<T>(IEnumerable<T> items) => items.Any() ? Results.Ok(items.ToList()) : Results.NotFound();

    /// <summary>The week's entries whose allocation matches, joined to their periods and allocations, by day.</summary>
    private static List<DayEntry> Entries(Db db, Func<Allocation, bool> match) => db.DayEntries
        .Select(day => new DayEntry
        {
            Day = day.Day,
            Entries = day.Entries
                .Select(x => new EntryDto
                {
                    Day = day.Day,
                    Period = db.Periods.First(p => p.Id == x.Period.Id),
                    Allocation = db.Allocations.First(a => a.ClassId == x.Allocation.ClassId && a.SubjectId == x.Allocation.SubjectId)
                })
                .Where(x => match(x.Allocation))
                .OrderBy(x => x.Period.StartTime)
                .ToList()
        })
        .Where(x => x.Entries.Any())
        .ToList();

    /// <summary>The teacher's week as an HTML table: a row a day, a column a period.</summary>
    private static string TeacherHtml(Db db, TableTeacher teacher)
    {
        var days = Entries(db, x => x.TeacherId == teacher.Id);
        var length = db.TableOrganisation.PeriodLength;
        var html = new StringBuilder($"<html><body><h3>{WebUtility.HtmlEncode(teacher.Name)} Timetable</h3><table><tr><th>Day</th>");
        foreach (var period in db.Periods)
            html.Append($"<th>{period.StartTime:HH:mm}-{period.StartTime.AddMinutes(period.BreakType == TypeOfPeriod.Break ? 60 : length):HH:mm}</th>");
        html.Append("</tr>");
        foreach (var day in days)
        {
            html.Append($"<tr><td>{day.Day}</td>");
            foreach (var period in db.Periods)
            {
                var cell = period.BreakType != TypeOfPeriod.Lesson ? period.BreakType.ToString()
                    : string.Join(", ", day.Entries.Where(x => x.Period.Id == period.Id).Select(x =>
                        $"{db.TableSubjects.FirstOrDefault(s => s.Id == x.Allocation.SubjectId)?.Description} {db.TableClasses.FirstOrDefault(c => c.Id == x.Allocation.ClassId)?.Description}"));
                html.Append($"<td>{WebUtility.HtmlEncode(cell)}</td>");
            }
            html.Append("</tr>");
        }
        return html.Append("</table></body></html>").ToString();
    }
}
