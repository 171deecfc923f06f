using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

namespace MercuryClient.Repos;

public class ClientConsultation(HttpClient http, State state) : ClientBase(http, state)
{
    /// <summary>The teacher's unanswered questions.</summary>
    public Task<IEnumerable<ConsultationResult>> GetConsultationsByTeacherAsync(string teacherId) =>
        GetJsonAsync<IEnumerable<ConsultationResult>>($"consultations/unanswered/{teacherId}");

    /// <summary>A student's questions to the teacher in a class, with the answers.</summary>
    public Task<IEnumerable<ConsultationResult>> GetConversationAsync(string teacherId, string studentId, string classId) =>
        GetJsonAsync<IEnumerable<ConsultationResult>>($"consultations/conversation/{teacherId}/{studentId}/{classId}");

    public Task<OperationResult> ReadAsync(long id) => PutJsonAsync($"consultations/{id}/read", null);

    public Task<OperationResult> AnswerAsync(ConsultationPost post) => PutJsonAsync("consultations", post);

    /// <summary>Per class of the exam, each student's consultation count.</summary>
    public Task<IEnumerable<TeacherConsultationCheck>> GetAdminConsultations(long examId, string teacherId) =>
        GetJsonAsync<IEnumerable<TeacherConsultationCheck>>($"consultations/check/{examId}/{teacherId}");
}
