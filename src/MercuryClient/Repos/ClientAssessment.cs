using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;

namespace MercuryClient.Repos;

public class ClientAssessment(HttpClient http, State state) : ClientBase(http, state)
{
    /// <summary>The teacher's average assessment score, or null if never assessed.</summary>
    public Task<double?> GetScoreAsync(string teacherId) => GetJsonAsync<double?>($"assessments/{teacherId}/score");

    /// <summary>The teacher's assessments, oldest first.</summary>
    public Task<IEnumerable<Assessment>> GetAssessmentsAsync(string teacherId) => GetJsonAsync<IEnumerable<Assessment>>($"assessments/{teacherId}");
}
