// Part of the school API stand-in: the classes' works and the students' marks in them.
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

namespace SchoolApi;

public partial class Db
{
    public List<Work> Works { get; set; } = new();

    public List<MarkPost> Marks { get; set; } = new();

    public Work Work(string id) => Works.FirstOrDefault(w => w.Id == id);

    /// <summary>A student's marks in the works of a class.</summary>
    public IEnumerable<MarkPost> MarksOf(string studentId, string classId) =>
        Marks.Where(m => m.StudentId == studentId && Work(m.WorkId)?.ClassId == classId);

    /// <summary>The mark as a percentage of its work's possible mark.</summary>
    public int Percentage(MarkPost m) => Mark.GetPercentage(m.Score, Work(m.WorkId)?.PossibleMark) ?? 0;

    /// <summary>A mark with its work, its student and its percentage.</summary>
    public MarkResult MarkResult(MarkPost m) => new()
    {
        Id = m.Id, WorkId = m.WorkId, Work = Work(m.WorkId), StudentId = m.StudentId, Student = StudentDto(Student(m.StudentId)),
        Score = m.Score, Comment = m.Comment, Percentage = Percentage(m)
    };
}
