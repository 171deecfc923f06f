// Part of the school API stand-in: school days, registers, class meetings and news bulletins.
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;
using State = AlrivelSchooling.Models.Enums.State;

namespace SchoolApi.Routes;

public static class HomeRoutes
{
    public static void MapHomeRoutes(this IEndpointRouteBuilder api)
    {
        api.MapGet("days", (bool latestFirst, Db db) => latestFirst ? db.Days.AsEnumerable().Reverse() : db.Days);

        api.MapGet("registers/form/{id}", (string id, DateTime from, DateTime to, Db db) => db.Registers.Where(r =>
            db.Student(r.StudentId)?.FormId == id && from.Date <= r.Day.RegDate && r.Day.RegDate <= to.Date));
        api.MapGet("registers/absents", (Db db) => db.Registers
            .Where(r => r.Day == db.Today && r.State == State.Absent).Select(r => db.StudentDto(db.Student(r.StudentId))));
        api.MapGet("registers/marked-today/{teacherId}", (string teacherId, Db db) => db.Students
            .Where(s => db.Form(s.FormId)?.TeacherId == teacherId)
            .All(s => db.Registers.Any(r => r.Day == db.Today && r.StudentId == s.Id)));
        api.MapPost("registers", (RegisterPost p, Db db) =>
        {
            var day = db.Days.FirstOrDefault(d => d.Id == p.DayId);
            if (day is null || db.Student(p.StudentId) is null)
                return Results.NotFound();
            var entry = db.Registers.FirstOrDefault(r => r.Day == day && r.StudentId == p.StudentId);
            if (entry is null)
                db.Registers.Add(entry = new RegisterResult { Id = Db.NextId(db.Registers, r => r.Id), Day = day, StudentId = p.StudentId });
            entry.State = p.State;
            return Results.Ok();
        });
        api.MapPost("registers/mark-all-present/{formId}/{dayId:long}", (string formId, long dayId, Db db) =>
        {
            var day = db.Days.FirstOrDefault(d => d.Id == dayId);
            if (day is null || db.Form(formId) is null)
                return Results.NotFound();
            foreach (var s in db.StudentsOfForm(formId).Where(s => !db.Registers.Any(r => r.Day == day && r.StudentId == s.Id)).ToList())
                db.Registers.Add(new RegisterResult { Id = Db.NextId(db.Registers, r => r.Id), Day = day, StudentId = s.Id, State = State.Present });
            return Results.Ok();
        });
        api.MapDelete("registers/{id:long}", (long id, Db db) =>
            db.Registers.RemoveAll(r => r.Id == id) > 0 ? Results.Ok() : Results.NotFound());

        api.MapGet("meetings/class/{id}", (string id, Db db) => db.Meetings.Where(m => m.ClassId == id).OrderBy(m => m.StartTime));
        api.MapGet("meetings/{id:long}", (long id, Db db) =>
            db.Meetings.FirstOrDefault(m => m.Id == id) is { } m ? Results.Ok(m) : Results.NotFound());
        api.MapPost("meetings", (MeetingResult m, Db db) =>
        {
            m.Id = Db.NextId(db.Meetings, x => x.Id);
            db.Meetings.Add(m);
            return Results.Ok();
        });
        api.MapPut("meetings/{id:long}", (long id, MeetingResult m, Db db) =>
        {
            var i = db.Meetings.FindIndex(x => x.Id == id);
            if (i < 0)
                return Results.NotFound();
            m.Id = id;
            db.Meetings[i] = m;
            return Results.Ok();
        });
        api.MapDelete("meetings/{id:long}", (long id, Db db) =>
            db.Meetings.RemoveAll(m => m.Id == id) > 0 ? Results.Ok() : Results.NotFound());

        api.MapGet("news", (int top, Db db) => db.News.OrderByDescending(n => n.PostDate).Take(top).Select(n => Brief(n, db)));
        api.MapGet("news/{id:long}", (long id, Db db) =>
            db.News.FirstOrDefault(n => n.Id == id) is { } n ? Results.Ok(n) : Results.NotFound());
        api.MapGet("news/{id:long}/brief", (long id, Db db) =>
            db.News.FirstOrDefault(n => n.Id == id) is { } n ? Results.Ok(Brief(n, db)) : Results.NotFound());
    }

    /// <summary>A bulletin without its text and pictures, with its author's name.</summary>
    private static NewsDto Brief(Newsletter n, Db db) =>
        new()
        {
            Id = n.Id, Headline = n.Headline, PostDate = n.PostDate, Name = n.Name,
            Teacher = db.Teacher(n.TeacherId) is { } t
                ? new TeacherDto { Title = t.Title, FirstName = t.FirstName, LastName = t.LastName } : null
        };
}
