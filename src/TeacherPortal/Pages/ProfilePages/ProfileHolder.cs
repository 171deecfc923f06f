/*
 * Renders one occupation type's part of a teacher profile. It writes a heading with the type, then
 * either a NoData placeholder or a striped table of the matching entries, newest start date first.
 * The Type parameter picks which entries appear and also the header of the first column.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TeacherPortal.Pages.ProfilePages;

/// <summary>The teacher's education or employment profiles.</summary>
public class ProfileHolder : ComponentBase
{
    [Parameter] public TeacherProfileDto Profile { get; set; }
    [Parameter] public OccupationType Type { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A null Profile or Profiles list yields null, which is handled below like an empty list.
        var profiles = Profile?.Profiles?.Where(x => x.Type == Type).OrderByDescending(x => x.StartDate).ToList();
        builder.OpenElement(0, "h4");
        builder.AddContent(1, Type);
        builder.CloseElement();
        if (profiles is null || profiles.Count == 0)
        {
            builder.OpenComponent<NoData>(2);
            // The enum name is lowered, so Education gives "education profiles".
            builder.AddComponentParameter(3, "DetailData", $"{Type.ToString().ToLower()} profiles");
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(4, "table");
        builder.AddAttribute(5, "class", "table small table-striped");
        // The header holds only constant text; Education gets Qualification, any other type gets
        // Position.
        builder.AddMarkupContent(6, $"<thead><tr><th>{(Type == OccupationType.Education ? "Qualification" : "Position")}</th><th>Institution</th><th>From</th><th>To</th></tr></thead>");
        builder.OpenElement(7, "tbody");
        foreach (var profile in profiles)
        {
            // Sequence numbers repeat on every row, as render tree diffing expects inside loops:
            // they mark a place in the code, not a row.
            builder.OpenElement(8, "tr");
            builder.OpenElement(9, "td");
            builder.AddContent(10, profile.Title);
            builder.CloseElement();
            builder.OpenElement(11, "td");
            builder.AddContent(12, profile.Institution);
            builder.CloseElement();
            builder.OpenElement(13, "td");
            builder.AddContent(14, profile.StartDate.ToString("MMM yyyy"));
            builder.CloseElement();
            builder.OpenElement(15, "td");
            // A missing EndDate shows Present; MMM yyyy gives a short month name and a four-digit
            // year in the current culture.
            builder.AddContent(16, profile.EndDate?.ToString("MMM yyyy") ?? "Present");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }
}
