// Part of the school API stand-in: works, marks and what is computed from them
// (forecast grades, mark schedules, a student's mark statistics).
using AlrivelSchooling;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;

namespace SchoolApi.Routes;

public static class WorkRoutes
{
    public static void MapWorkRoutes(this IEndpointRouteBuilder api)
    {
        api.MapGet("works/{id}", (string id, Db db) =>
            db.Work(id) is { } w ? Results.Ok(w) : Results.NotFound());
        api.MapGet("works/class/{classId}", (string classId, Db db) =>
            db.Class(classId) is null ? Results.NotFound() : Results.Ok(db.Works.Where(w => w.ClassId == classId)));
        api.MapGet("works/schedule/{classId}", (string classId, DateTime from, DateTime to, Db db) =>
            db.Class(classId) is null ? Results.NotFound() : Results.Ok(db.Works
                .Where(w => w.ClassId == classId && from.Date <= w.Date.Date && w.Date.Date <= to.Date)
                .OrderBy(w => w.Date)
                .Select(w =>
                {
                    var marks = db.Marks.Where(m => m.WorkId == w.Id).ToList();
                    var s = new ScheduleWork
                    {
                        Id = w.Id, ClassId = w.ClassId, Date = w.Date, Description = w.Description, PossibleMark = w.PossibleMark,
                        Type = w.Type, Board = w.Board, Marks = marks.Select(m => new Mark { StudentId = m.StudentId, Score = m.Score }).ToList()
                    };
                    if (marks.Count > 0)
                    {
                        s.HighestMark = marks.Max(m => m.Score);
                        s.LowestMark = marks.Min(m => m.Score);
                        s.AverageMark = Math.Round(marks.Average(m => m.Score), 1);
                    }
                    return s;
                })));
        api.MapPost("works", (WorkPost p, Db db) =>
        {
            var w = new Work { Id = p.Id, ClassId = p.ClassId };
            Update(w, p);
            db.Works.Add(w);
            return Results.Ok();
        });
        api.MapPut("works/{id}", (string id, WorkPost p, Db db) =>
        {
            if (db.Work(id) is not { } w)
                return Results.NotFound();
            Update(w, p);
            return Results.Ok();
        });
        api.MapDelete("works/{id}", (string id, Db db) =>
        {
            if (db.Work(id) is not { } w)
                return Results.NotFound();
            db.Works.Remove(w);
            db.Marks.RemoveAll(m => m.WorkId == id);
            return Results.Ok();
        });

        api.MapGet("marks/{id:long}", (long id, Db db) =>
            db.Marks.FirstOrDefault(m => m.Id == id) is { } m ? Results.Ok(db.MarkResult(m)) : Results.NotFound());
        api.MapGet("marks/work/{workId}", (string workId, Db db) =>
            db.Work(workId) is null ? Results.NotFound() : Results.Ok(db.Marks.Where(m => m.WorkId == workId).Select(db.MarkResult)));
        api.MapGet("marks/class/{classId}/student/{studentId}", (string classId, string studentId, Db db) =>
            db.Class(classId) is null || db.Student(studentId) is null ? Results.NotFound() : Results.Ok(db.MarksOf(studentId, classId)
                .Select(db.MarkResult)));
        api.MapGet("marks/students-without-marks/{workId}", (string workId, Db db) =>
        {
            if (db.Work(workId) is not { } w)
                return Results.NotFound();
            return Results.Ok(db.StudentsOfClass(w.ClassId)
                .Where(s => s.IsActive && s.Doj.Date <= w.Date.Date && !db.Marks.Any(m => m.WorkId == workId && m.StudentId == s.Id))
                .Select(s => new LocalBulkMark
                {
                    Student = db.StudentDto(s), Work = w, BulkMark = new BulkMark { StudentId = s.Id, WorkId = workId }
                }));
        });
        api.MapGet("marks/projections/{classId}", (string classId, Db db) =>
        {
            if (db.Class(classId) is not { } c)
                return Results.NotFound();
            var level = db.Form(c.FormId).Level;
            return Results.Ok(db.StudentsOfClass(classId).Where(s => s.IsActive).OrderBy(s => s.FirstName).ThenBy(s => s.LastName)
                .Select(s => (Student: s, Marks: db.MarksOf(s.Id, classId).ToList()))
                .Where(x => x.Marks.Count > 0)
                .Select(x =>
                {
                    var mark = Mark.GetPercentage(x.Marks.Sum(m => m.Score), x.Marks.Sum(m => db.Work(m.WorkId).PossibleMark)) ?? 0;
                    return new ForecastGrade
                    {
                        Student = db.StudentDto(x.Student),
                        Entry = new ReportEntry { Mark = mark, Symbol = Grading.Symbol(mark, level), IsPass = Grading.IsPass(mark, level) }
                    };
                }));
        });
        api.MapPost("marks/statistic", (StatisticPost p, Db db) =>
        {
            if (db.Student(p.StudentId) is not { } s)
                return Results.NotFound();
            var level = db.Form(s.FormId).Level;
            var percentages = (p.Marks ?? []).Select(db.Percentage).ToList();
            var statistic = new Statistic { Count = percentages.Count, Passed = percentages.Count(x => Grading.IsPass(x, level)) };
            if (percentages.Count > 0)
            {
                statistic.Average = Math.Round(percentages.Average(), 1);
                statistic.Highest = percentages.Max();
                statistic.Lowest = percentages.Min();
                statistic.Symbol = Grading.Symbol(statistic.Average, level);
            }
            return Results.Ok(statistic);
        });
        api.MapPost("marks", (MarkPost p, Db db) =>
        {
            if (db.Marks.Any(m => m.WorkId == p.WorkId && m.StudentId == p.StudentId))
                return Results.Text("The student already has a mark for this work.", statusCode: 409);
            p.Id = Db.NextId(db.Marks, m => m.Id);
            db.Marks.Add(p);
            return Results.Ok();
        });
        api.MapPost("marks/bulk", (WorkMarks marks, Db db) =>
        {
            foreach (var p in marks.Posts)
            {
                p.Id = Db.NextId(db.Marks, m => m.Id);
                db.Marks.Add(p);
            }
            return Results.Ok();
        });
        api.MapPut("marks/{id:long}", (long id, MarkPost p, Db db) =>
        {
            if (db.Marks.FirstOrDefault(m => m.Id == id) is not { } m)
                return Results.NotFound();
            m.Score = p.Score;
            m.Comment = p.Comment;
            return Results.Ok();
        });
        api.MapDelete("marks/{id:long}", (long id, Db db) =>
            db.Marks.RemoveAll(m => m.Id == id) > 0 ? Results.Ok() : Results.NotFound());
    }

    private static void Update(Work w, WorkPost p)
    {
        w.Date = p.Date;
        w.Description = p.Description;
        w.PossibleMark = p.PossibleMark;
        w.Type = p.Type;
        w.Board = p.Board;
    }
}
