/*
 * Reads a teacher's time registers, either today's or all of them, and posts time requests. Each
 * call hands a route built from its arguments to a JSON helper inherited from ClientBase.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.Timesheet.Models;

namespace MercuryClient.Repos;

public class ClientTimesheet(HttpClient http, State state) : ClientBase(http, state)
{
    public Task<TimeRegister> GetRegisterTodayAsync(string teacherId) => GetJsonAsync<TimeRegister>($"timesheets/{teacherId}/today");

    public Task<List<TimeRegister>> GetRegistersAsync(string teacherId) => GetJsonAsync<List<TimeRegister>>($"timesheets/{teacherId}");

    public Task<OperationResult> AddAsync(TimeRequestPost request) => PostJsonAsync("timesheets/requests", request);
}
