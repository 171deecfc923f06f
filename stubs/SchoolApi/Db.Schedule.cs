// Part of the school API stand-in: the timetable, timesheets, profiles and assessments.
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;
using AlrivelSchooling.Timesheet.Models;
using AlrivelSchooling.Timetable.Models;

namespace SchoolApi;

public partial class Db
{
    public TableOrganisation TableOrganisation { get; set; } = new();
    public List<Period> Periods { get; set; } = new();
    public List<TableClass> TableClasses { get; set; } = new();
    public List<TableSubject> TableSubjects { get; set; } = new();
    public List<TableTeacher> TableTeachers { get; set; } = new();
    public List<Allocation> Allocations { get; set; } = new();
    /// <summary>The week's lessons; an entry names only its period's id and its allocation's class and subject.</summary>
    public List<DayEntry> DayEntries { get; set; } = new();
    public List<TimeRegister> TimeRegisters { get; set; } = new();
    public List<TimeRequestPost> TimeRequests { get; set; } = new();
    public List<ProfileResult> Profiles { get; set; } = new();
    public List<Assessment> Assessments { get; set; } = new();
}
