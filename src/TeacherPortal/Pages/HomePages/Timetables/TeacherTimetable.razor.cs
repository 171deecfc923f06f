/*
 * Builds the weekly timetable page for the teacher whose id is in the shared State.
 * OnParametersSetAsync loads periods, the teacher's loads, the teacher's table entries, classes
 * and the period length. It stores the entries in State, where the embedded PeriodNotifier reads
 * them, and then clears busy. Inside the Authenticate component, the page shows a busy indicator,
 * a no-data notice, or a PeriodNotifier followed by one row per day entry, with a TableEntry cell
 * per period, and ends with the TeacherLoads summary.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.Timetable.Models;
using Microsoft.AspNetCore.Components;
using MercuryClient.Repos;

namespace TeacherPortal.Pages.HomePages.Timetables;

[Route("/timetable")]
public class TeacherTimetable : ComponentBase
{
    [Inject] AlrivelSchooling.Dtos.State state { get; set; } = default!;
    [Inject] ClientTimetable table { get; set; } = default!;

    private IEnumerable<Period>? periods;
    /// <summary>
    /// Starts true so the busy indicator shows until OnParametersSetAsync finishes loading.
    /// </summary>
    private bool busy = true;
    private IEnumerable<TableClass>? tableClasses;
    private string html = string.Empty;
    /// <summary>
    /// Minutes per non-break period, taken from the organisation; 0 when none is returned.
    /// </summary>
    private int duration;
    private TableTeacher? teacher;
    private TeacherLoad? tLoads;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "h3");
        // teacher stays null until the loads arrive, so the heading first reads " Timetable".
        __builder.AddContent(1, teacher?.Name);
        __builder.AddContent(2, " Timetable");
        __builder.CloseElement();
        __builder.AddMarkupContent(3, "\r\n<hr>\r\n");
        __builder.OpenComponent<AlrivelComponents.Components.Authenticate>(4);
        __builder.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            if (busy)
            {
                __builder2.OpenComponent<AlrivelComponents.Components.Busy>(6);
                __builder2.AddComponentParameter(7, "Visible", busy);
                __builder2.AddComponentParameter(8, "Inline", true);
                __builder2.CloseComponent();
            }
            else if (state.TableEntries is null)
            {
                __builder2.OpenComponent<AlrivelComponents.Components.NoData>(9);
                __builder2.AddComponentParameter(10, "DetailData", "entries");
                __builder2.CloseComponent();
            }
            else
            {
                __builder2.OpenComponent<PeriodNotifier>(11);
                __builder2.CloseComponent();

                // Days are walked in enum declaration order; a day with no entries renders
                // nothing.
                foreach (DayofWeek day in Enum.GetValues<DayofWeek>())
                {
                    if (state.TableEntries is not null)
                    {
                        var dayentries = GetDayEntries(day, state.TableEntries);

                        if (dayentries is not null)
                        {
                            foreach (var dayentry in dayentries)
                            {
                                __builder2.OpenElement(12, "div"); // day start
                                __builder2.AddAttribute(13, "class", "row g-1");
                                if (periods is not null)
                                {
                                    // Each day row gets one cell for every period in the master
                                    // list, whatever that day entry contains.
                                    foreach (var period in periods)
                                    {
                                        __builder2.OpenElement(14, "div"); // periodstart
                                        __builder2.AddAttribute(15, "class", "col-md-3 col-6");
                                        __builder2.OpenComponent<TableEntry>(16);
                                        __builder2.AddComponentParameter(17, "Classes", tableClasses);
                                        __builder2.AddComponentParameter(18, "Teacher", teacher);
                                        __builder2.AddComponentParameter(19, "DayEntry", dayentry);
                                        __builder2.AddComponentParameter(20, "Day", day);
                                        __builder2.AddComponentParameter(21, "EndTime", GetEndTime(period));
                                        __builder2.AddComponentParameter(22, "Period", period);
                                        __builder2.AddComponentParameter(23, "TableType", AlrivelSchooling.Models.Enums.TypeOfTable.Teacher);
                                        __builder2.CloseComponent();
                                        __builder2.CloseElement(); // period end
                                    }
                                }

                                __builder2.AddMarkupContent(24, "<hr>");
                                __builder2.CloseElement(); // day end
                            }
                        }
                    }
                }
                __builder2.OpenComponent<TeacherLoads>(25);
                __builder2.AddComponentParameter(26, "Load", tLoads);
                __builder2.AddComponentParameter(27, "Classes", tableClasses);
                __builder2.CloseComponent();
            }
        }
        ));
        __builder.CloseComponent();
    }

    /// <summary>
    /// A break ends one hour after it starts; any other period ends duration minutes later. For
    /// example, a 10:00 lesson with duration 45 ends at 10:45, and a 10:00 break ends at 11:00.
    /// With duration 0, a lesson ends when it starts.
    /// </summary>
    private DateTime GetEndTime(Period period)
    {
        if (period.BreakType == TypeOfPeriod.Break)
        {
            return period.StartTime.AddHours(1);
        }

        return period.StartTime.AddMinutes(duration);
    }

    /// <summary>
    /// A null master list yields an empty list rather than null.
    /// </summary>
    private IEnumerable<DayEntry> GetDayEntries(DayofWeek day, IEnumerable<DayEntry> masterEntries) => masterEntries?.Where(x => x.Day == day) ?? new List<DayEntry>();

    /// <summary>
    /// The entries are written into State before busy is cleared, so the PeriodNotifier rendered
    /// afterwards finds them already loaded. Each parameter set overwrites State.TableEntries with
    /// this teacher's entries.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        periods = await table.GetPeriodsAsync();
        tLoads = await table.GetTeacherLoadsAsync(state.Id);
        state.TableEntries = await table.GetEntriesAsync(state.Id, TypeOfTable.Teacher);


        if (tLoads is not null)
        {
            teacher = tLoads.Teacher;
        }

        tableClasses = await table.GetClassesAsync();
        var organisation = await table.GetTableOrganisationAsync();
        // The fallback here is 0, while PeriodNotifier falls back to 30 for the same missing
        // value.
        duration = organisation?.PeriodLength ?? 0;
        busy = false;
    }
}
