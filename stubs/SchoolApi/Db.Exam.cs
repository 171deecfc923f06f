// Part of the school API stand-in: exam papers (the works of a class counted in an exam, with weights) and the results computed from them.
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;

namespace SchoolApi;

public partial class Db
{
    public List<ExamTestPost> ExamTests { get; set; } = new();

    /// <summary>The papers of a class in an exam, oldest first.</summary>
    public List<(Work Work, int Weight)> Papers(string classId, long examId) => ExamTests.Where(t => t.ExamId == examId)
        .Select(t => (Work: Work(t.WorkId), t.Weight)).Where(p => p.Work?.ClassId == classId).OrderBy(p => p.Work.Date).ToList();

    /// <summary>Each student's exam in a class: each paper's mark and weighted mark, and the entry (exam mark, symbol, pass,
    /// position, consultation %, subject comment). Empty where the class has no papers in the exam.</summary>
    public List<Analysis> ExamAnalysis(string classId, long examId)
    {
        var klass = Class(classId);
        var papers = Papers(classId, examId);
        if (klass is null || papers.Count == 0)
            return [];
        var level = Form(klass.FormId).Level;
        var subject = Subjects.FirstOrDefault(s => s.Id == klass.SubjectId)?.Name;
        var teacher = Teacher(klass.TeacherId)?.FormalName;
        var declaration = ConsultationDeclarations.FirstOrDefault(d => d.ClassId == classId && d.ExamId == examId);
        var results = StudentsOfClass(classId).Where(s => s.IsActive).Select(s =>
        {
            var scores = papers.Select(p => (p, Score: Marks.FirstOrDefault(m => m.WorkId == p.Work.Id && m.StudentId == s.Id)?.Score)).ToList();
            var weighted = scores.Select(x => x.p.Work.PossibleMark == 0 ? 0 : (x.Score ?? 0) * x.p.Weight / (double)x.p.Work.PossibleMark).ToList();
            var mark = (int)Math.Round(weighted.Sum());
            var comment = SubjectComments.FirstOrDefault(c => c.StudentId == s.Id && c.ClassId == classId && c.ExamId == examId);
            var count = ConsultationCounts.FirstOrDefault(c => c.DeclarationId == declaration?.Id && c.StudentId == s.Id)?.Actual ?? 0;
            return new Analysis
            {
                ExamMarks = scores.Zip(weighted, (x, w) => new Analysis.ExamMark { Mark = x.Score, WeightedMark = Math.Round(w, 1) }).ToList(),
                Entry = new CommentEntry
                {
                    Id = comment?.Id ?? 0, Student = s,
                    Entry = new ReportEntry
                    {
                        Id = comment?.Id ?? 0, Comment = comment?.Comment, Subject = subject, Teacher = teacher,
                        Mark = mark, Symbol = Grading.Symbol(mark, level), IsPass = Grading.IsPass(mark, level),
                        Consultation = declaration is null or { Possible: 0 } ? null : (int)Math.Round(count * 100.0 / declaration.Possible)
                    }
                }
            };
        }).ToList();
        foreach (var r in results)
            r.Entry.Entry.Position = 1 + results.Count(o => o.Entry.Entry.Mark > r.Entry.Entry.Mark);
        return results;
    }

    /// <summary>The report cards of a form's students: an entry per subject with papers in the exam, the average, the class position,
    /// the behaviour notes, the class teacher's remark and the admin comment.</summary>
    public List<ReportCard> ReportCards(string formId, long examId)
    {
        var exam = Exam(examId);
        var entries = Classes.Where(c => c.FormId == formId).SelectMany(c => ExamAnalysis(c.Id, examId)).Select(a => a.Entry).ToList();
        var cards = StudentsOfForm(formId).Where(s => s.IsActive).Select(s =>
        {
            var mine = entries.Where(e => e.Student.Id == s.Id).Select(e => e.Entry).ToList();
            return new ReportCard
            {
                Student = (Student)StudentDto(s), Exam = exam, Entries = mine,
                AverageMark = mine.Count == 0 ? 0 : (int)Math.Round(mine.Average(e => e.Mark)),
                BehaviourNotes = BehaviourNotes.Where(n => n.StudentId == s.Id && n.ExamId == examId).ToList(),
                ClassTeacherComment = ClassTeacherRemarks.FirstOrDefault(r => r.StudentId == s.Id && r.ExamId == examId)?.Comment,
                AdminComment = AdminComments.FirstOrDefault(r => r.StudentId == s.Id && r.ExamId == examId)?.Comment
            };
        }).ToList();
        foreach (var c in cards)
            c.ClassPosition = $"{1 + cards.Count(o => o.AverageMark > c.AverageMark)}/{cards.Count}";
        return cards;
    }
}
