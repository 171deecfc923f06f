using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

namespace MercuryClient.Repos;

/// <summary>Exam papers: the works of a class counted in an exam, with their weights.</summary>
public class ClientExamTest(HttpClient http, State state) : ClientBase(http, state)
{
    public Task<IEnumerable<ExamTestResult>> GetWorkAsync(string classId, long examId) =>
        GetJsonAsync<IEnumerable<ExamTestResult>>($"exam-tests/{classId}/{examId}");

    /// <summary>Saves the papers, replacing those of their classes in the exam; weights must add up to 100 (or 0).</summary>
    public Task<OperationResult> AddAsync(IEnumerable<ExamTestPost> posts) => PostJsonAsync("exam-tests", posts);
}
