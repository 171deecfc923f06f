/*
 * Reads one student's report card for an exam, or every card of a form.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;

namespace MercuryClient.Repos;

public class ClientReport(HttpClient http, State state) : ClientBase(http, state)
{
    /// <summary>
    /// generatePdf goes into the query as "True" or "False".
    /// </summary>
    public Task<ReportCard> GetReportCardAsync(string studentId, long examId, bool generatePdf) =>
        GetJsonAsync<ReportCard>($"report-cards/{studentId}/{examId}?generatePdf={generatePdf}");

    /// <summary>The report cards of every student of the form.</summary>
    public Task<IEnumerable<ReportCard>> GetReportCardsAsync(string formId, long examId) =>
        GetJsonAsync<IEnumerable<ReportCard>>($"report-cards/forms/{formId}/{examId}");
}
