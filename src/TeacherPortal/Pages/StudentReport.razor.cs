using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models.Enums;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;

namespace TeacherPortal.Pages;

/// <summary>
/// Component for viewing and managing student term report.
/// </summary>
public partial class StudentReport
{

    /// <summary>
    /// Gets or sets the Exam Entity.
    /// </summary>
    [Inject] private ClientExam xam { get; set; } = null!;

    /// <summary>
    /// Gets or sets the Report Entity.
    /// </summary>
    [Inject] private ClientReport report { get; set; } = null!;

    /// <summary>
    /// Gets or sets the student ID.
    /// </summary>
    [Parameter]
    public string StudentId { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the exam Id.
    /// </summary>
    [Parameter]
    public long ExamId { get; set; }

    /// <summary>
    /// Stays null until the first fetch returns.
    /// </summary>
    private ReportCard? reportCard = null;

    private bool busy = false;

    /// <summary>
    /// For example, StudentId "S12" and ExamId 7 give "S12-Report-7.pdf".
    /// </summary>
    private string pdfName = string.Empty;

    /// <summary>
    /// Invoked after the parameters have been set.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation.</returns>
    protected override async Task OnParametersSetAsync()
    {
        // Set the pdf name.
        pdfName = $"{StudentId}-Report-{ExamId}.pdf";

        // Get results.
        await GetEntries();
    }

    /// <summary>
    /// Gets the entries.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation.</returns>
    private async Task GetEntries()
    {
        busy = true;

        // Renders the busy state before the await, so it shows while the report card is fetched.
        StateHasChanged();

        // Runs on every parameter set, so a new StudentId or ExamId reloads the card.
        reportCard = await report.GetReportCardAsync(studentId: StudentId, examId: ExamId, generatePdf: false);

        busy = false;

        StateHasChanged();
    }
}
