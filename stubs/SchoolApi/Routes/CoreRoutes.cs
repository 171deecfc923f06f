// Part of the school API stand-in: teachers (log-in), classes, forms, students and exams.
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;

namespace SchoolApi.Routes;

public static class CoreRoutes
{
    public static void MapCoreRoutes(this IEndpointRouteBuilder api)
    {
        api.MapPost("teachers/authenticate", (Teacher t, Db db) =>
            db.Teachers.Any(x => x.Id == t.Id && x.Password == t.Password) ? Results.Ok() : Results.Unauthorized());
        api.MapGet("teachers/{id}", (string id, Db db) =>
            db.Teacher(id) is { } t ? Results.Ok(t) : Results.NotFound());

        api.MapGet("classes", (Db db) => db.Classes.Select(db.ClassResult));
        api.MapGet("classes/{id}", (string id, Db db) =>
            db.Class(id) is { } c ? Results.Ok(db.ClassResult(c)) : Results.NotFound());
        api.MapGet("classes/teacher/{id}", (string id, bool includeInactive, Db db) =>
            db.Classes.Where(c => c.TeacherId == id && (c.IsActive || includeInactive)).Select(db.ClassResult));

        api.MapGet("forms", (Db db) => db.Forms);
        api.MapGet("forms/teacher/{id}", (string id, Db db) =>
            db.Forms.Where(f => f.TeacherId == id || db.Classes.Any(c => c.FormId == f.Id && c.TeacherId == id)));

        api.MapGet("students/{id}", (string id, Db db) =>
            db.Student(id) is { } s ? Results.Ok(db.StudentDto(s)) : Results.NotFound());
        api.MapGet("students/class/{id}", (string id, Db db) => db.StudentsOfClass(id).Select(db.StudentDto));
        api.MapGet("students/form/{id}", (string id, Db db) => db.StudentsOfForm(id).Select(db.StudentDto));
        api.MapGet("students/form/{id}/lean", (string id, Db db) =>
            db.StudentsOfForm(id).Select(s => new StudentPost { Id = s.Id, FirstName = s.FirstName, LastName = s.LastName }));

        api.MapGet("exams", (Db db) => db.Exams);
        api.MapGet("exams/{id:long}", (long id, Db db) =>
            db.Exam(id) is { } e ? Results.Ok(e) : Results.NotFound());
        api.MapGet("exams/in-progress", (Db db) => db.Exams.Where(e =>
            e.OpeningDate <= DateTime.Today && (e.ClosingDate is null || DateTime.Today <= e.ClosingDate)));
    }
}
