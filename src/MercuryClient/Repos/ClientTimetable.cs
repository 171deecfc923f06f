/*
 * Fetches timetable data. It reads the day entries of one item of a given table type, the periods,
 * classes, subjects and organisation, and a teacher's loads and HTML timetable, each through
 * ClientBase's JSON helper with a fixed or interpolated path.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Timetable.Models;

namespace MercuryClient.Repos;

public class ClientTimetable(HttpClient http, State state) : ClientBase(http, state)
{
    /// <summary>
    /// An enum value interpolates as its member name, so the path segment carries the name of the
    /// table type, not its number.
    /// </summary>
    public Task<IEnumerable<DayEntry>> GetEntriesAsync(string id, AlrivelSchooling.Models.Enums.TypeOfTable type) =>
        GetJsonAsync<IEnumerable<DayEntry>>($"timetable/entries/{type}/{id}");

    public Task<IEnumerable<Period>> GetPeriodsAsync() => GetJsonAsync<IEnumerable<Period>>("timetable/periods");

    public Task<IEnumerable<TableClass>> GetClassesAsync() => GetJsonAsync<IEnumerable<TableClass>>("timetable/classes");

    public Task<IEnumerable<TableSubject>> GetSubjectsAsync() => GetJsonAsync<IEnumerable<TableSubject>>("timetable/subjects");

    public Task<TableOrganisation> GetTableOrganisationAsync() => GetJsonAsync<TableOrganisation>("timetable/organisation");

    public Task<TeacherLoad> GetTeacherLoadsAsync(string teacherId) => GetJsonAsync<TeacherLoad>($"timetable/teachers/{teacherId}/loads");

    public Task<string> GetTeacherHtmlAsync(string teacherId) => GetJsonAsync<string>($"timetable/teachers/{teacherId}/html");
}
