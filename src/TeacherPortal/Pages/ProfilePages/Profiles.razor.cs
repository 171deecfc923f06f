/*
 * Shows a teacher's professional profile page and a star rating badge. Profiles loads the profile
 * records for State.Id each time its parameters are set and keeps only the records whose teacher
 * matches that id. It wraps them, together with the teacher from State, in one TeacherProfileDto.
 * While loading is true the page shows a busy indicator; afterwards the same DTO goes to two
 * ProfileHolder components, one given OccupationType.Education and one Employment. RatingViewer is
 * independent: it turns a Score into a row of stars and the number, linking to assessments.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.ResultDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MercuryClient.Repos;

namespace TeacherPortal.Pages.ProfilePages;

[Route("/teacher-profile")]
public class Profiles : ComponentBase
{
    [Inject] private AlrivelSchooling.Dtos.State State { get; set; } = null!;
    [Inject] private ClientTeacher tr { get; set; } = null!;
    [Inject] private ClientProfile profile { get; set; } = null!;

    private TeacherProfileDto? teacherProfileDto;
    private bool loading;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Profiles")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n");

        builder.OpenComponent<Authenticate>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(6, "<h3>Professional Profile</h3>\r\n    <hr>");
            // Before the first load completes, loading is false and teacherProfileDto is null, so
            // neither branch renders anything below the heading.
            if (loading)
            {
                content.OpenComponent<Busy>(7);
                content.AddComponentParameter(8, "Inline", true);
                content.AddComponentParameter(9, "Text", "Getting profiles...");
                content.AddComponentParameter(10, "Visible", loading);
                content.CloseComponent();
            }
            else if (teacherProfileDto != null)
            {
                content.OpenComponent<ProfileHolder>(11);
                content.AddComponentParameter(12, "Profile", teacherProfileDto);
                content.AddComponentParameter(13, "Type", OccupationType.Education);
                content.CloseComponent();
                content.AddMarkupContent(14, "\r\n        ");
                content.OpenComponent<ProfileHolder>(15);
                content.AddComponentParameter(16, "Profile", teacherProfileDto);
                content.AddComponentParameter(17, "Type", OccupationType.Employment);
                content.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        await GetProfiles();
    }

    private async Task GetProfiles()
    {
        // Queues a render so the Busy indicator can show while the fetch is pending.
        loading = true;
        StateHasChanged();
        var response = await profile.GetProfilesAsync(State.Id);
        // If response is null the whole chain yields null, so Profiles becomes null rather than an
        // empty list; null entries and entries without a teacher get a null id and fail the match
        // whenever State.Id has a value.
        var profiles = response
            ?.Where(y => y?.Teacher?.Id == State.Id)
            .ToList();

        teacherProfileDto = new()
        {
            Teacher = (TeacherDto)State.Teacher,
            Profiles = profiles
        };

        loading = false;
        StateHasChanged();
    }
}

public class RatingViewer : ComponentBase
{
    [Parameter] public double? Score { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Lifted comparison: a null Score makes Score > 0 false, so null, zero and negative scores
        // all render nothing.
        if (!(Score > 0))
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "text-center thumb-item");
        builder.AddAttribute(2, "style", "background: linear-gradient(to top, rgba(49,191,156, .2), white 90%)");

        builder.OpenElement(3, "a");
        builder.AddAttribute(4, "href", "/assessments");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "fw-bold fs-5 m-0");
        builder.AddContent(7, new MarkupString(ScoreSheet));
        builder.CloseElement();
        builder.AddMarkupContent(8, "\r\n            ");
        builder.OpenElement(9, "span");
        builder.AddAttribute(10, "class", "fw-bold fs-4");
        // #.00 rounds to two places and drops a leading zero, so 4.256 shows as 4.26 and 0.5 as
        // .50.
        builder.AddContent(11, Score?.ToString("#.00"));
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(12, "\r\n        ");
        builder.OpenComponent<AssessmentTrend>(13);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private string ScoreSheet
    {
        get
        {
            // The cast truncates: 3.7 gives three stars, while 0.5 (cast to 0) or any score of 6
            // and up falls to the default of one star.
            return (int)(Score ?? 0) switch
            {
                1 => "<span>⭐</span>",
                2 => "<span>⭐</span><span>⭐</span>",
                3 => "<span>⭐</span><span>⭐</span><span>⭐</span>",
                4 => "<span>⭐</span><span>⭐</span><span>⭐</span><span>⭐</span>",
                5 => "<span>⭐</span><span>⭐</span><span>⭐</span><span>⭐</span><span>⭐</span>",
                _ => "<span>⭐</span>",
            };
        }
    }
}
