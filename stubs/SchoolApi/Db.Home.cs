// Part of the school API stand-in: school days and registers, class meetings and news bulletins.
using System.Text.Json.Serialization;
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.ResultDtos;
using AlrivelSchooling.Timesheet.Models;

namespace SchoolApi;

public partial class Db : IJsonOnDeserialized
{
    public List<Day> Days { get; set; } = new();

    /// <summary>In the seed: today's entries (no day). The earlier days' entries are made at load.</summary>
    public List<RegisterResult> Registers { get; set; } = new();

    public List<MeetingResult> Meetings { get; set; } = new();

    public List<Newsletter> News { get; set; } = new();

    public Day Today => Days[^1];

    /// <summary>Makes the school days (the weekdays of the last three weeks, and today), every student's
    /// attendance on each day before today, T001's clock-in today, T002's clock-in and clock-out, and exam 2's closing date: such dates can't sit in a seed file.</summary>
    void IJsonOnDeserialized.OnDeserialized()
    {
        var today = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);
        var dates = Enumerable.Range(1, 21).Select(n => today.AddDays(-n))
            .Where(d => d.DayOfWeek is not (DayOfWeek.Saturday or DayOfWeek.Sunday)).Append(today).Order();
        Days = dates.Select((d, i) => new Day { Id = i + 1, RegDate = d }).ToList();
        foreach (var r in Registers)
            r.Day = Today;
        var students = Students.OrderBy(s => s.Id).ToList();
        foreach (var day in Days.SkipLast(1))
            Registers.AddRange(students.Select((s, i) => new RegisterResult
            {
                Day = day, StudentId = s.Id,
                State = ((int)day.Id + i) % 9 == 0 ? State.Absent : ((int)day.Id + i) % 9 == 4 ? State.Late : State.Present
            }));
        for (var i = 0; i < Registers.Count; i++)
            Registers[i].Id = i + 1;
        TimeRegisters.Add(new TimeRegister { Id = NextId(TimeRegisters, x => x.Id), TeacherId = "T001", ClockIn = today.AddHours(7.25) });
        TimeRegisters.Add(new TimeRegister { Id = NextId(TimeRegisters, x => x.Id), TeacherId = "T002", ClockIn = today.AddHours(7.5), ClockOut = today.AddHours(16.5) });
        Exam(2).ClosingDate = today.AddMonths(4);
    }
}
