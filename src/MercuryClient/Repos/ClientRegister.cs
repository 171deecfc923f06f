using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

namespace MercuryClient.Repos;

public class ClientRegister(HttpClient http, State state) : ClientBase(http, state)
{
    /// <summary>The form's attendance entries from one date to another.</summary>
    public Task<IEnumerable<RegisterResult>> GetRegistersAsync(string formId, DateTime from, DateTime to) =>
        GetJsonAsync<IEnumerable<RegisterResult>>($"registers/form/{formId}?from={from:yyyy-MM-dd}&to={to:yyyy-MM-dd}");

    /// <summary>The students marked absent today.</summary>
    public Task<IEnumerable<StudentDto>> GetAbsentsAsync() => GetJsonAsync<IEnumerable<StudentDto>>("registers/absents");

    /// <summary>Whether today's register of the teacher's forms is marked.</summary>
    public Task<bool> IsTodayMarkedAsync(string teacherId) => GetJsonAsync<bool>($"registers/marked-today/{teacherId}");

    public Task<OperationResult> AddAsync(RegisterPost register) => PostJsonAsync("registers", register);

    /// <summary>Marks present every student of the form not yet marked on the day.</summary>
    public Task<OperationResult> MarkAllPresentAsync(string formId, long dayId) => PostJsonAsync($"registers/mark-all-present/{formId}/{dayId}", null);

    public Task<OperationResult> DeleteAsync(long id) => DeleteAtAsync($"registers/{id}");
}
