/*
 * Shows the current date and time, the teacher's timetable entry for the present moment, and a
 * button that turns the teacher's timetable into a PDF. OnParametersSetAsync reads the period
 * length, loads classes and subjects, and starts a one-second timer. On each tick, CheckTimetable
 * scans today's entries in the shared State and stores the one whose period covers the current
 * time, then re-renders, which also moves the clock on. GetPdf fetches HTML for State.Id and
 * stores the PDF bytes, after which an embedded viewer replaces the button. Dispose stops the
 * timer.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.Timetable.Models;
using Microsoft.AspNetCore.Components;
using MercuryClient.Repos;
using PdfClient;

namespace TeacherPortal.Pages.HomePages.Timetables;

public class PeriodNotifier: ComponentBase, IDisposable
{
    /// <summary>
    /// The entry whose period covers the current time; null between periods, which renders "Free as
    /// the Wind".
    /// </summary>
    private EntryDto? entryDto;
    private IEnumerable<TableClass>? classes;
    private IEnumerable<TableSubject>? subjects;
    /// <summary>
    /// PDF bytes, null until GetPdf completes; nothing here resets it, so once made the viewer
    /// stays.
    /// </summary>
    private byte[]? data;
    private bool busy;
    /// <summary>
    /// Replaced on each parameter set and disposed with the component.
    /// </summary>
    private System.Timers.Timer? timer;
    [Inject] ClientTimetable table { get; set; } = default!;
    [Inject] AlrivelSchooling.Dtos.State state { get; set; } = default!;

    /// <summary>
    /// Minutes per period; 30 is kept when the organisation or its PeriodLength is null.
    /// </summary>
    int periodLength = 30;
    string pdfName = string.Empty;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Everything except the busy indicator depends on TableEntries being loaded into State.
        if(state.TableEntries is not null)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "row text-sm-center");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "fw-bold");
            // Re-rendered on each timer tick, so the shown time advances once a second.
            __builder.AddContent(4, DateTime.Now.ToString("ddd dd MMM yyyy HH:mm:ss"));
            __builder.CloseElement();
            __builder.AddMarkupContent(5, "\r\n        ");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "col-md-6");
            if (entryDto is not null && entryDto.Allocation is not null)
            {
                __builder.OpenElement(8, "div");
                __builder.AddAttribute(9, "class", "alert-danger");
                __builder.AddContent(10, GetEntryDescription(entryDto.Allocation));
                __builder.CloseElement();
            }
            else
            {
                __builder.AddMarkupContent(11, "<div class=\"alert-secondary fst-italic\">\r\n                    Free as the Wind\r\n                </div>");
            }

            __builder.CloseElement();
            __builder.AddMarkupContent(12, "\r\n        ");
            __builder.OpenElement(13, "div");
            __builder.AddAttribute(14, "class", "col-md-6");
            if (data is null)
            {
                __builder.OpenElement(15, "button");
                __builder.AddAttribute(16, "type", "button");
                __builder.AddAttribute(17, "class", "btn btn-outline-secondary btn-sm");
                __builder.AddAttribute(18, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, GetPdf));
                __builder.AddMarkupContent(19, "<span class=\"oi oi-print\"></span> Produce PDF\r\n                ");
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenComponent<AlrivelComponents.Components.EmbedMedia>(20);
                __builder.AddComponentParameter(21, "ShowDownloadButton", true);
                __builder.AddComponentParameter(22, "Name", pdfName);
                __builder.AddComponentParameter(23, "Data", data);
                __builder.CloseComponent();
            }

            __builder.CloseElement();
            __builder.CloseElement();
        }
        else
        {
            __builder.OpenComponent<AlrivelComponents.Components.NoData>(24);
            __builder.AddComponentParameter(25, "DetailData", "teaching loads");
            __builder.CloseComponent();
        }

        __builder.OpenComponent<AlrivelComponents.Components.Busy>(26);
        __builder.AddComponentParameter(27, "Visible", busy);
        __builder.AddComponentParameter(28, "Inline", true);
        __builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        // For example, State.Id "T01" gives "T01 Timetable.pdf".
        pdfName = state.Id + " Timetable.pdf";
        var organisation = await table.GetTableOrganisationAsync();
        periodLength = organisation?.PeriodLength ?? 30;

        if (state.TableEntries is not null)
        {
            classes = await table.GetClassesAsync();
            subjects = await table.GetSubjectsAsync();
            // The old timer is disposed first so repeated parameter sets do not leave several
            // timers raising Elapsed.
            timer?.Dispose();
            timer = new System.Timers.Timer(1000);
            timer.Elapsed += CheckTimetable;
            timer.Start();
        }
    }

    /// <summary>
    /// Clears entryDto, then checks only the first DayEntry for today. Each period's time of day is
    /// placed on today's date, and its window runs from start to start plus periodLength, both ends
    /// inclusive. For example, a 09:00 start with 30 minutes covers 09:00 to 09:30, so it matches
    /// at 09:15. If windows overlap, the last matching entry in the list wins.
    /// </summary>
    private void CheckTimetable(object? sender, System.Timers.ElapsedEventArgs e)
    {
        entryDto = null;

        if (state.TableEntries is not null)
        {
            var dt = DateTime.Now;
            // Maps the system DayOfWeek to the day type the entries use, so the two can be
            // compared.
            var day = dt.DayOfWeek.GetDayofWeek();

            var entry = state.TableEntries.Where(x => x.Day == day).FirstOrDefault();

            if (entry is not null && entry.Entries is not null)
            {
                foreach (var en in entry.Entries)
                {
                    var st = TimeOnly.FromDateTime(en.Period.StartTime);
                    var et = TimeOnly.FromDateTime(GetEndTime(en.Period));
                    var start = new DateTime(DateOnly.FromDateTime(dt.Date), st);
                    var end = new DateTime(DateOnly.FromDateTime(dt.Date), et);

                    if (start <= dt && end >= dt)
                    {
                        entryDto = en;
                    }
                }
            }
        }

        StateHasChanged();
    }

    public void Dispose() => timer?.Dispose();

    /// <summary>
    /// Every period gets the same length here; breaks are not treated differently.
    /// </summary>
    DateTime GetEndTime(Period period) => period.StartTime.AddMinutes(periodLength);

    /// <summary>
    /// Joins the class and subject descriptions with a space; a failed lookup leaves that part
    /// empty, e.g. " Maths".
    /// </summary>
    string GetEntryDescription(Allocation allocation)
    {
        var cls = classes?.FirstOrDefault(x => x.Id == allocation.ClassId);
        var subject = subjects?.FirstOrDefault(x => x.Id == allocation.SubjectId);
        return $"{cls?.Description} {subject?.Description}";
    }

    /// <summary>
    /// Shows the busy indicator while the teacher's timetable HTML is fetched and converted to PDF
    /// bytes, then re-renders so the viewer appears.
    /// </summary>
    private async Task GetPdf()
    {
        busy = true;
        StateHasChanged();

        var html = await table.GetTeacherHtmlAsync(state.Id);

        data = await PdfGetter.SaveAsync(html, true);
        busy = false;
        StateHasChanged();
    }
}
