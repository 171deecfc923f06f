// Part of the school API stand-in: students' questions to teachers, consultation declarations and counts, assignments.
using AlrivelSchooling;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

namespace SchoolApi.Routes;

public static class ConsultationRoutes
{
    public static void MapConsultationRoutes(this IEndpointRouteBuilder api)
    {
        api.MapGet("consultations/unanswered/{teacherId}", (Db db, string teacherId) =>
            db.Consultations.Where(c => c.TeacherId == teacherId && c.Answer is null)
                .OrderBy(c => c.PostTime).Select(c => Result(db, c)).ToList());

        api.MapGet("consultations/conversation/{teacherId}/{studentId}/{classId}", (Db db, string teacherId, string studentId, string classId) =>
            db.Consultations.Where(c => c.TeacherId == teacherId && c.StudentId == studentId && c.ClassId == classId)
                .OrderBy(c => c.PostTime).Select(c => Result(db, c)).ToList());

        api.MapPut("consultations/{id:long}/read", (Db db, long id) =>
        {
            var stored = db.Consultations.FirstOrDefault(c => c.Id == id);
            if (stored is null) return Results.NotFound();
            stored.IsRead = true;
            return Results.Ok();
        });

        api.MapPut("consultations", (Db db, ConsultationPost post) =>
        {
            var stored = db.Consultations.FirstOrDefault(c => c.Id == post.Id);
            if (stored is null) return Results.NotFound();
            stored.Answer = post.Answer;
            stored.AnswerTime = post.AnswerTime;
            stored.IsRead = true;
            return Results.Ok();
        });

        api.MapGet("consultations/check/{examId:long}/{teacherId}", (Db db, long examId, string teacherId) =>
        {
            var teacher = db.Teacher(teacherId);
            if (teacher is null || db.Exam(examId) is null) return Results.NotFound();
            return Results.Ok(db.Classes.Where(c => teacher.IsAdmin || c.TeacherId == teacherId).Select(c =>
            {
                var declaration = db.ConsultationDeclarations.FirstOrDefault(d => d.ClassId == c.Id && d.ExamId == examId);
                return new TeacherConsultationCheck
                {
                    ClassName = c.Name,
                    Consultations = db.StudentsOfForm(c.FormId).Select(s => new StudentConsultation
                    {
                        Student = db.StudentDto(s),
                        ConsultationCount = db.ConsultationCounts
                            .Where(n => n.DeclarationId == declaration?.Id && n.StudentId == s.Id)
                            .Select(n => CountResult(db, n)).FirstOrDefault()
                    }).ToList()
                };
            }).ToList());
        });

        api.MapGet("consultation-declarations/{id:long}", (Db db, long id) =>
            db.ConsultationDeclarations.FirstOrDefault(d => d.Id == id) is { } d ? Results.Ok(DeclarationResult(db, d)) : Results.NotFound());

        api.MapGet("consultation-declarations/{classId}/{examId:long}", (Db db, string classId, long examId) =>
            db.ConsultationDeclarations.Where(d => d.ClassId == classId && d.ExamId == examId).Select(d => DeclarationResult(db, d)).ToList());

        api.MapPost("consultation-declarations", (Db db, ConsultationDeclarationPost post) =>
        {
            post.Id = Db.NextId(db.ConsultationDeclarations, d => d.Id);
            db.ConsultationDeclarations.Add(post);
            return Results.Ok();
        });

        api.MapPut("consultation-declarations", (Db db, ConsultationDeclarationPost post) =>
        {
            var index = db.ConsultationDeclarations.FindIndex(d => d.Id == post.Id);
            if (index < 0) return Results.NotFound();
            db.ConsultationDeclarations[index] = post;
            return Results.Ok();
        });

        api.MapGet("consultation-counts/{declarationId:long}", (Db db, long declarationId) =>
            db.ConsultationDeclarations.Any(d => d.Id == declarationId)
                ? Results.Ok(db.ConsultationCounts.Where(n => n.DeclarationId == declarationId).Select(n => CountResult(db, n)).ToList())
                : Results.NotFound());

        api.MapPost("consultation-counts", (Db db, ConsultationCountPost post) => AddCounts(db, [post]));

        api.MapPost("consultation-counts/bulk", (Db db, List<ConsultationCountPost> posts) => AddCounts(db, posts));

        api.MapGet("assignments/exists/{classId}", (Db db, string classId, string name) =>
            db.Assignments.Any(a => a.ClassId == classId && a.Name == name));

        api.MapPost("assignments", (Db db, AssignmentPost post) =>
        {
            db.Assignments.Add(post);
            return Results.Ok();
        });
    }

    /// <summary>Stores the counts, each replacing the student's earlier count under the same declaration.</summary>
    private static IResult AddCounts(Db db, List<ConsultationCountPost> posts)
    {
        foreach (var post in posts)
        {
            db.ConsultationCounts.RemoveAll(n => n.DeclarationId == post.DeclarationId && n.StudentId == post.StudentId);
            db.ConsultationCounts.Add(post);
        }
        return Results.Ok();
    }

    private static ConsultationResult Result(Db db, ConsultationPost c) => new()
    {
        Id = c.Id,
        StudentId = c.StudentId,
        Student = db.StudentDto(db.Student(c.StudentId)),
        ClassId = c.ClassId,
        TeacherId = c.TeacherId,
        Question = c.Question,
        PostTime = c.PostTime,
        Answer = c.Answer,
        AnswerTime = c.AnswerTime,
        IsAnswered = c.Answer is not null
    };

    private static ConsultationDeclarationResult DeclarationResult(Db db, ConsultationDeclarationPost d) => new()
    {
        Id = d.Id,
        Class = db.ClassResult(db.Class(d.ClassId)),
        Exam = db.Exam(d.ExamId),
        Possible = d.Possible
    };

    private static ConsultationCountResult CountResult(Db db, ConsultationCountPost n) => new()
    {
        StudentId = n.StudentId,
        Student = db.StudentDto(db.Student(n.StudentId)),
        Actual = n.Actual
    };
}
