// Part of the school API stand-in: the shared school records (teachers, forms, subjects, classes, students, exams).
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.ResultDtos;

namespace SchoolApi;

public partial class Db
{
    public List<Teacher> Teachers { get; set; } = new();

    public List<Form> Forms { get; set; } = new();

    public List<Subject> Subjects { get; set; } = new();

    public List<Class> Classes { get; set; } = new();

    public List<Student> Students { get; set; } = new();

    public List<Exam> Exams { get; set; } = new();

    public Form Form(string id) => Forms.FirstOrDefault(f => f.Id == id);

    public Class Class(string id) => Classes.FirstOrDefault(c => c.Id == id);

    public Student Student(string id) => Students.FirstOrDefault(s => s.Id == id);

    public Teacher Teacher(string id) => Teachers.FirstOrDefault(t => t.Id == id);

    public Exam Exam(long id) => Exams.FirstOrDefault(e => e.Id == id);

    /// <summary>A class with its form and subject.</summary>
    public ClassResult ClassResult(Class c) => c is null ? null : new()
    {
        Id = c.Id, Name = c.Name, FormId = c.FormId, Form = Form(c.FormId),
        Subject = Subjects.FirstOrDefault(s => s.Id == c.SubjectId), TeacherId = c.TeacherId, IsActive = c.IsActive
    };

    /// <summary>A student with its form and its age today.</summary>
    public StudentDto StudentDto(Student s)
    {
        if (s is null)
            return null;
        var today = DateTime.Today;
        var age = today.Year - s.DateOfBirth.Year;
        if (s.DateOfBirth.Date > today.AddYears(-age))
            age--;
        return new()
        {
            Id = s.Id, FirstName = s.FirstName, LastName = s.LastName, Sex = s.Sex, Age = age, Doj = s.Doj,
            Phone = s.Phone, IsActive = s.IsActive, FormId = s.FormId, Form = Form(s.FormId)
        };
    }

    /// <summary>The students of a form; a class's students are those of its form, which take all its classes.</summary>
    public IEnumerable<Student> StudentsOfForm(string formId) => Students.Where(s => s.FormId == formId);

    public IEnumerable<Student> StudentsOfClass(string classId) => StudentsOfForm(Class(classId)?.FormId);
}
