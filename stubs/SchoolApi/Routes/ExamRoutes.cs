// Part of the school API stand-in: exam papers, exam analyses and report cards.
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

namespace SchoolApi.Routes;

public static class ExamRoutes
{
    public static void MapExamRoutes(this IEndpointRouteBuilder api)
    {
        api.MapGet("exam-tests/{classId}/{examId:long}", (string classId, long examId, Db db) =>
            db.Papers(classId, examId).Select(p => new ExamTestResult { Test = p.Work, Weight = p.Weight }).ToList());

        // Saving a class's papers in an exam replaces the ones it had; their weights must add up to 100 (or 0).
        api.MapPost("exam-tests", (List<ExamTestPost> posts, Db db) =>
        {
            if (posts.Any(p => db.Work(p.WorkId) is null || db.Exam(p.ExamId) is null))
                return Results.Text("Unknown work or exam.", statusCode: 400);
            var groups = posts.GroupBy(p => (p.ExamId, db.Work(p.WorkId).ClassId)).ToList();
            if (groups.Any(g => g.Sum(p => p.Weight) is not (100 or 0)))
                return Results.Text("The weights should add up to 100%, or they should be zero.", statusCode: 400);
            foreach (var g in groups)
                db.ExamTests.RemoveAll(t => t.ExamId == g.Key.ExamId && db.Work(t.WorkId)?.ClassId == g.Key.ClassId);
            db.ExamTests.AddRange(posts);
            return Results.Ok();
        });

        api.MapGet("exam-analysis/{classId}/{examId:long}", (string classId, long examId, Db db) =>
            db.Class(classId) is null || db.Exam(examId) is null ? Results.NotFound() : Results.Ok(db.ExamAnalysis(classId, examId)));

        api.MapGet("report-cards/{studentId}/{examId:long}", (string studentId, long examId, Db db) =>
            db.Exam(examId) is not null && db.ReportCards(db.Student(studentId)?.FormId, examId).FirstOrDefault(c => c.Student.Id == studentId) is { } card
                ? Results.Ok(card) : Results.NotFound());

        api.MapGet("report-cards/forms/{formId}/{examId:long}", (string formId, long examId, Db db) =>
            db.Form(formId) is null || db.Exam(examId) is null ? Results.NotFound() : Results.Ok(db.ReportCards(formId, examId)));
    }
}
