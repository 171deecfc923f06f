/*
 * Renders the teacher's last five assessment scores joined by arrows, in the order the client
 * returns them, with a coloured mark for the latest change. Nothing is rendered until at least two
 * scores exist.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeacherPortal.Pages.ProfilePages;

/// <summary>How the teacher's assessment scores have moved: the last scores, oldest first, and the last move.</summary>
public class AssessmentTrend : ComponentBase
{
    [Inject] private State State { get; set; }
    [Inject] private ClientAssessment client { get; set; }

    private List<Assessment> assessments;

    protected override async Task OnParametersSetAsync()
    {
        // TakeLast(5) keeps the final five in the returned order; a null result leaves the list
        // null, so nothing renders.
        assessments = (await client.GetAssessmentsAsync(State.Id))?.TakeLast(5).ToList();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (assessments is null || assessments.Count < 2)
            return;

        // The change is the latest score minus the one before it: 72.5 after 70.0 gives 2.5, shown
        // as a green up triangle.
        var change = assessments[^1].Score - assessments[^2].Score;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "small text-secondary");
        builder.AddAttribute(2, "title", "Latest assessment scores");
        builder.AddContent(3, string.Join(" → ", assessments.Select(x => x.Score.ToString("0.0"))));
        builder.OpenElement(4, "span");
        // Only a drop gets the danger class; a zero change gets the success class with a bar.
        builder.AddAttribute(5, "class", change < 0 ? "text-danger" : "text-success");
        builder.AddContent(6, change switch { > 0 => " ▲", < 0 => " ▼", _ => " ▬" });
        builder.CloseElement();
        builder.CloseElement();
    }
}
