// Part of the school API stand-in: subject comments, behaviour notes, class teacher remarks and the checks of them.
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

namespace SchoolApi.Routes;

public static class CommentRoutes
{
    public static void MapCommentRoutes(this IEndpointRouteBuilder api)
    {
        MapBehaviourNotes(api);
        MapClassTeacherRemarks(api);
        MapSubjectComments(api);

        api.MapGet("checks/subject-comments/{examId:long}/{teacherId}", (long examId, string teacherId, Db db) =>
            db.Classes.Where(c => c.TeacherId == teacherId).Select(c => new TeacherSubjectCheck
            {
                ClassName = c.Name,
                Comments = db.StudentsOfClass(c.Id).Select(s => new AdminCommentDto
                {
                    Student = s,
                    AdminComment = db.SubjectComments.FirstOrDefault(x => x.StudentId == s.Id && x.ClassId == c.Id && x.ExamId == examId)
                        is { } x ? new ExamComment { Id = x.Id, StudentId = s.Id, ExamId = examId, Comment = x.Comment }
                        : new ExamComment { StudentId = s.Id, ExamId = examId }
                }).ToList()
            }));
        api.MapGet("checks/class-teacher-remarks/{examId:long}/{formId}", (long examId, string formId, Db db) =>
            db.StudentsOfForm(formId).SelectMany(s => db.ClassTeacherRemarks.Where(r => r.StudentId == s.Id && r.ExamId == examId)
                .Select(r => new AdminCommentDto { Student = s, AdminComment = r })));
    }

    private static void MapBehaviourNotes(IEndpointRouteBuilder api)
    {
        BehaviourNoteResult Result(BehaviourNote n, Db db) =>
            new() { Id = n.Id, ExamId = n.ExamId, Student = db.Student(n.StudentId), Type = n.Type, Note = n.Note };
        BehaviourNote Add(BehaviourNotePost p, Db db)
        {
            var note = new BehaviourNote
            {
                Id = Db.NextId(db.BehaviourNotes, x => x.Id), StudentId = p.StudentId, ExamId = p.ExamId, Type = p.Type, Note = p.Note
            };
            db.BehaviourNotes.Add(note);
            return note;
        }

        api.MapGet("behaviour-notes/{id:long}", (long id, Db db) =>
            db.BehaviourNotes.FirstOrDefault(n => n.Id == id) is { } n ? Results.Ok(Result(n, db)) : Results.NotFound());
        api.MapGet("behaviour-notes/form/{formId}/exam/{examId:long}", (string formId, long examId, Db db) =>
            db.StudentsOfForm(formId).SelectMany(s => db.BehaviourNotes.Where(n => n.StudentId == s.Id && n.ExamId == examId))
                .Select(n => Result(n, db)).ToList());
        api.MapGet("behaviour-notes/student/{studentId}/exam/{examId:long}", (string studentId, long examId, Db db) =>
            db.BehaviourNotes.Where(n => n.StudentId == studentId && n.ExamId == examId).Select(n => Result(n, db)).ToList());
        api.MapPost("behaviour-notes", (BehaviourNotePost p, Db db) =>
            IsValid(db, p.StudentId, p.ExamId, p.Note) ? Results.Ok(Add(p, db).Id) : Invalid);
        api.MapPost("behaviour-notes/bulk", (List<BehaviourNotePost> posts, Db db) =>
        {
            if (!posts.All(p => IsValid(db, p.StudentId, p.ExamId, p.Note)))
                return Invalid;
            posts.ForEach(p => Add(p, db));
            return Results.Ok();
        });
        api.MapPut("behaviour-notes/{id:long}", (long id, BehaviourNotePost p, Db db) =>
        {
            if (db.BehaviourNotes.FirstOrDefault(n => n.Id == id) is not { } n)
                return Results.NotFound();
            (n.Type, n.Note) = (p.Type, p.Note);
            return Results.Ok();
        });
        api.MapDelete("behaviour-notes/{id:long}", (long id, Db db) =>
            db.BehaviourNotes.RemoveAll(n => n.Id == id) > 0 ? Results.Ok() : Results.NotFound());
    }

    private static void MapClassTeacherRemarks(IEndpointRouteBuilder api)
    {
        ExamCommentResult Result(ExamComment r, Db db) => new()
        {
            Id = r.Id, ExamId = r.ExamId, Exam = db.Exam(r.ExamId),
            StudentId = r.StudentId, Student = db.Student(r.StudentId), Comment = r.Comment
        };
        ExamComment Add(ExamCommentPost p, Db db)
        {
            var remark = new ExamComment { Id = Db.NextId(db.ClassTeacherRemarks, x => x.Id), StudentId = p.StudentId, ExamId = p.ExamId, Comment = p.Comment };
            db.ClassTeacherRemarks.Add(remark);
            return remark;
        }

        api.MapGet("class-teacher-remarks/{id:long}", (long id, Db db) =>
            db.ClassTeacherRemarks.FirstOrDefault(r => r.Id == id) is { } r ? Results.Ok(Result(r, db)) : Results.NotFound());
        api.MapGet("class-teacher-remarks/form/{formId}/exam/{examId:long}", (string formId, long examId, Db db) =>
            db.StudentsOfForm(formId).SelectMany(s => db.ClassTeacherRemarks.Where(r => r.StudentId == s.Id && r.ExamId == examId))
                .Select(r => Result(r, db)).ToList());
        api.MapPost("class-teacher-remarks", (ExamCommentPost p, Db db) =>
            IsValid(db, p.StudentId, p.ExamId, p.Comment) ? Results.Ok(Add(p, db).Id) : Invalid);
        api.MapPost("class-teacher-remarks/bulk", (List<ExamCommentPost> posts, Db db) =>
        {
            if (!posts.All(p => IsValid(db, p.StudentId, p.ExamId, p.Comment)))
                return Invalid;
            posts.ForEach(p => Add(p, db));
            return Results.Ok();
        });
        api.MapPut("class-teacher-remarks/{id:long}", (long id, ExamCommentPost p, Db db) =>
        {
            if (db.ClassTeacherRemarks.FirstOrDefault(r => r.Id == id) is not { } r)
                return Results.NotFound();
            r.Comment = p.Comment;
            return Results.Ok();
        });
        api.MapDelete("class-teacher-remarks/{id:long}", (long id, Db db) =>
            db.ClassTeacherRemarks.RemoveAll(r => r.Id == id) > 0 ? Results.Ok() : Results.NotFound());
    }

    private static void MapSubjectComments(IEndpointRouteBuilder api)
    {
        // A student has one comment per class and exam: saving another replaces its text.
        void Save(SubjectExamCommentPost p, Db db)
        {
            if (db.SubjectComments.FirstOrDefault(c => c.StudentId == p.StudentId && c.ClassId == p.ClassId && c.ExamId == p.ExamId) is { } c)
                c.Comment = p.Comment;
            else
                db.SubjectComments.Add(new()
                {
                    Id = Db.NextId(db.SubjectComments, x => x.Id), StudentId = p.StudentId, ExamId = p.ExamId, ClassId = p.ClassId, Comment = p.Comment
                });
        }
        bool IsKnown(SubjectExamCommentPost p, Db db) => IsValid(db, p.StudentId, p.ExamId, p.Comment) && db.Class(p.ClassId) is not null;

        api.MapGet("subject-comments/{id:long}", (long id, Db db) =>
            db.SubjectComments.FirstOrDefault(c => c.Id == id) is { } c ? Results.Ok(c) : Results.NotFound());
        api.MapGet("subject-comments/entries/{classId}/{examId:long}", (string classId, long examId, Db db) =>
            db.Class(classId) is null || db.Exam(examId) is null ? Results.NotFound() : Results.Ok(db.CommentEntries(classId, examId)));
        api.MapPost("subject-comments", (SubjectExamCommentPost p, Db db) =>
        {
            if (!IsKnown(p, db))
                return Invalid;
            Save(p, db);
            return Results.Ok();
        });
        api.MapPost("subject-comments/bulk", (List<SubjectExamCommentPost> posts, Db db) =>
        {
            posts = posts.Where(p => !string.IsNullOrWhiteSpace(p.Comment)).ToList();
            if (!posts.All(p => IsKnown(p, db)))
                return Invalid;
            posts.ForEach(p => Save(p, db));
            return Results.Ok();
        });
        api.MapPut("subject-comments/{id:long}", (long id, SubjectExamCommentPost p, Db db) =>
        {
            if (db.SubjectComments.FirstOrDefault(c => c.Id == id) is not { } c)
                return Results.NotFound();
            c.Comment = p.Comment;
            return Results.Ok();
        });
        api.MapDelete("subject-comments/{id:long}", (long id, Db db) =>
            db.SubjectComments.RemoveAll(c => c.Id == id) > 0 ? Results.Ok() : Results.NotFound());
    }

    private static bool IsValid(Db db, string studentId, long examId, string text) =>
        db.Student(studentId) is not null && db.Exam(examId) is not null && !string.IsNullOrWhiteSpace(text);

    private static readonly IResult Invalid = Results.Text("Pick a student and an exam, and write the text.", statusCode: 400);
}
