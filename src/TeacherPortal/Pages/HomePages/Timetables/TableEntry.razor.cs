/*
 * Renders one period of a timetable as a small card. The card shows a title, the period number,
 * the start and end times, and a centre cell naming what is scheduled. OnParametersSet recomputes
 * the centre text through GetCell whenever parameters arrive, and BuildRenderTree only reads it.
 * TableType sets the title: class tables show the class description, and other types show the day
 * name. It also decides which entries GetCell searches and how each entry is labelled.
 */
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.Timetable.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TeacherPortal.Pages.HomePages.Timetables;

public class TableEntry : ComponentBase
{
    /// <summary>
    /// Text for the centre cell: &amp;nbsp; marks an empty slot, and Break or Lunch marks a break
    /// period.
    /// </summary>
    private string cell;

    [Parameter]
    public ClassEntry ClassEntry { get; set; }
    [Parameter]
    public DayEntry DayEntry { get; set; }
    [Parameter]
    public DayofWeek Day { get; set; }
    [Parameter]
    public TableClass Class { get; set; }
    [Parameter]
    public TableTeacher Teacher { get; set; }
    [Parameter]
    public Period Period { get; set; }
    [Parameter]
    public TypeOfTable TableType { get; set; }
    [Parameter]
    public DateTime EndTime { get; set; }
    [Parameter]
    public IEnumerable<TableClass> Classes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "detail-entry");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-9 fw-bold");
        builder.OpenElement(6, "span");
        builder.AddContent(7, TableType == TypeOfTable.Class ? Class?.Description : Day.ToString());
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "col-3 bg-black text-white period-number");
        builder.AddContent(10, Period.Id);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "row");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "col-3");
        builder.AddMarkupContent(15, "<span class=\"text-secondary fst-italic\">Starts</span>: ");
        builder.OpenElement(16, "span");
        builder.AddAttribute(17, "class", "text-secondary fw-bold");
        builder.AddContent(18, Period.StartTime.ToString("HH:mm"));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "col-6 text-center alert alert-secondary fw-bold p-1");
        // The placeholder is written as markup so the browser shows a non-breaking space. Passing
        // it to AddContent would display the literal characters instead.
        if (cell == "&nbsp;")
        {
            builder.AddMarkupContent(21, "<span>&nbsp;</span>");
        }
        else
        {
            builder.OpenElement(22, "span");
            // These strings are the enum names GetCell produces, so renaming those TypeOfPeriod
            // members would drop the red styling.
            if (cell == "Break" || cell == "Lunch")
                builder.AddAttribute(23, "class", "text-danger");
            builder.AddContent(24, cell);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "col-3");
        builder.AddMarkupContent(27, "<span class=\"text-secondary fst-italic\">Ends</span>: ");
        builder.OpenElement(28, "span");
        builder.AddAttribute(29, "class", "text-secondary fw-bold");
        builder.AddContent(30, EndTime.ToString("HH:mm"));
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        cell = GetCell();
    }

    private string GetCell()
    {
        string value = "";
        // Break and lunch periods show only their type name and skip the entry search.
        if (Period?.BreakType == TypeOfPeriod.Break || Period?.BreakType == TypeOfPeriod.Lunch)
        {
            value = Period?.BreakType.ToString() ?? "";
        }
        else
        {
            // Class tables search ClassEntry. Every other table type, including Teacher, searches
            // DayEntry. In both cases an entry must match both the period id and Day.
            var entries = TableType == TypeOfTable.Class
                ? ClassEntry?.Entries
                    ?.Where(x => x.Period.Id == Period.Id && x.Day == Day)
                : DayEntry?.Entries
                    ?.Where(x => x.Period.Id == Period.Id && x.Day == Day);

            if (entries is not null)
            {
                foreach (var x in entries)
                {
                    // Class and Teacher tables label each entry with its subject and teacher ids.
                    // Other types label it with the subject id and the class description found in
                    // Classes by ClassId. Each label ends with a space, so two matches give, for
                    // example, S1 T1 S2 T2 followed by a space.
                    if (TableType == TypeOfTable.Class || TableType == TypeOfTable.Teacher)
                        value += $"{x.Allocation?.SubjectId} {x.Allocation?.TeacherId} ";
                    else
                        value += $"{x.Allocation?.SubjectId} {Classes?.FirstOrDefault(y => y.Id == x.Allocation?.ClassId)?.Description} ";
                }
            }
            else
            {
                // A null entry list, from a missing entry object or missing Entries, becomes the
                // placeholder here. A search that finds no matches leaves an empty string, which
                // the check below turns into the same placeholder.
                value = "&nbsp;";
            }
        }

        if (string.IsNullOrEmpty(value))
            value = "&nbsp;";
        return value;
    }
}
