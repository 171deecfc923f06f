/*
 * Renders a teacher's load as a table with one row per load. Each row shows a code made from the
 * subject id and abbreviation, the subject id, the class description looked up in Classes by
 * ClassId, and the number of periods. Nothing is drawn while Load or its Loads list is null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using MercuryClient.Repos;
using AlrivelSchooling.Timetable.Models;

namespace TeacherPortal.Pages.HomePages.Timetables
{
    public class TeacherLoads: ComponentBase
    {
        [Parameter] public TeacherLoad? Load { get; set; }
        [Parameter] public IEnumerable<TableClass>? Classes { get; set; }
        [Parameter] public IEnumerable<TableSubject>? Subjects { get; set; }
        [Inject] State state { get; set; }
        [Inject] ClientTimetable table { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Load?.Loads is null)
                return;

            // Copied to a list once so the loop can count and index it without enumerating the
            // source again.
            var loads = Load.Loads.ToList();

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-6");
            builder.OpenElement(4, "table");
            builder.AddAttribute(5, "class", "table small table-striped");
            builder.AddMarkupContent(6, "<thead><tr><th>Code</th><th>Subject</th><th>Class</th><th class=\"text-end\">Load</th></tr></thead>");
            builder.OpenElement(7, "tbody");
            // Every pass reuses sequence numbers 8 to 17 for the row, as Blazor's diff expects
            // inside loops.
            for (int i = 0; i < loads.Count; i++)
            {
                var load = loads[i];
                builder.OpenElement(8, "tr");
                builder.OpenElement(9, "td");
                builder.AddContent(10, $"{load.Allocation.SubjectId} {load.Allocation.Abbreviation}");
                builder.CloseElement();
                builder.OpenElement(11, "td");
                builder.AddContent(12, load.Allocation.SubjectId);
                builder.CloseElement();
                builder.OpenElement(13, "td");
                // A ClassId with no matching class, or a null Classes, leaves this cell empty.
                builder.AddContent(14, Classes?.FirstOrDefault(x => x.Id == load.Allocation.ClassId)?.Description);
                builder.CloseElement();
                builder.OpenElement(15, "td");
                builder.AddAttribute(16, "class", "text-end");
                builder.AddContent(17, load.Periods);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Joins the class description and the subject description with a space. A failed lookup
        /// contributes an empty string, so a missing class gives a result that starts with a space.
        /// </summary>
        private string GetEntryDescription(Allocation allocation)
        {
            var subject = Subjects?.FirstOrDefault(x => x.Id == allocation.SubjectId);
            var cls = Classes?.FirstOrDefault(x => x.Id == allocation.ClassId);
            return $"{cls?.Description} {subject?.Description}";
        }
    }
}
