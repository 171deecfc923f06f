/*
 * Holds one student's mark and comment inputs for one work. Each input change updates this
 * component's own Mark or Comment, then raises BulkMarkChanged with a fresh BulkMark, so the
 * parent always gets the whole row rather than a single field.
 */
using AlrivelSchooling.Dtos;
using Microsoft.AspNetCore.Components;

namespace TeacherPortal.Pages.Works;

/// <summary>The mark and comment inputs of one student for one work, among many saved at once.</summary>
public partial class AddBulkMark
{
    [Parameter] public string StudentId { get; set; }
    [Parameter] public string WorkId { get; set; }
    [Parameter] public int PossibleMark { get; set; }
    [Parameter] public int? Mark { get; set; }
    [Parameter] public string Comment { get; set; }
    [Parameter] public BulkMark BulkMark { get; set; }
    [Parameter] public EventCallback<BulkMark> BulkMarkChanged { get; set; }

    private Task SetMark(ChangeEventArgs e)
    {
        // Text "7" gives 7; empty or non-numeric text gives null.
        Mark = int.TryParse(e.Value?.ToString(), out var mark) ? mark : null;
        return Changed();
    }

    private Task SetComment(ChangeEventArgs e)
    {
        Comment = e.Value?.ToString();
        return Changed();
    }

    /// <summary>
    /// MarkId comes from the bound BulkMark, or is 0 when none is bound, so an existing mark keeps
    /// its id.
    /// </summary>
    private Task Changed() => BulkMarkChanged.InvokeAsync(new BulkMark
    {
        MarkId = BulkMark?.MarkId ?? 0, StudentId = StudentId, WorkId = WorkId, Mark = Mark, Comment = Comment
    });
}
