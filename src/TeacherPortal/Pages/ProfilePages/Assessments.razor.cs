/*
 * Loads the teacher's assessments for State.Id, reverses the order the client returned, then
 * clears loading; a null result leaves assessments null with loading false.
 */
using AlrivelSchooling.Models;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;

namespace TeacherPortal.Pages.ProfilePages;

public partial class Assessments
{
    [Inject] private AlrivelSchooling.Dtos.State State { get; set; }
    [Inject] private ClientAssessment client { get; set; }

    private IEnumerable<Assessment> assessments;
    private bool loading = true;

    protected override async Task OnParametersSetAsync()
    {
        assessments = (await client.GetAssessmentsAsync(State.Id))?.Reverse();
        loading = false;
    }
}
