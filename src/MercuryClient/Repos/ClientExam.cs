using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;

namespace MercuryClient.Repos;

public class ClientExam(HttpClient http, State state) : ClientBase(http, state)
{
    public Task<IEnumerable<Exam>> GetExamsAsync() => GetJsonAsync<IEnumerable<Exam>>("exams");

    /// <summary>The exams in progress: today lies between their opening and closing dates.</summary>
    public Task<IEnumerable<Exam>> GetWipExamsAsync() => GetJsonAsync<IEnumerable<Exam>>("exams/in-progress");

    public Task<Exam> GetExamAsync(long id) => GetJsonAsync<Exam>($"exams/{id}");
}
