/*
 * Shows the clock-in and clock-out history for the id held in the injected State as a table. When
 * a register exists for today, it also links to the request page for changing today's times.
 * OnParametersSetAsync loads today's register and the full list from the timesheet client.
 * BuildRenderTree draws only the parts whose data has already arrived.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Timesheet.Models;
using MercuryClient.Repos;

namespace TeacherPortal.Pages.HomePages.Timesheets
{
    [Route("/timesheet")]
    public class Logs : ComponentBase
    {
        [Inject] State state { get; set; }
        [Inject] ClientTimesheet sheet { get; set; }
        private List<TimeRegister> registers;
        /// <summary>
        /// Today's register; while it is null the request links are hidden.
        /// </summary>
        private TimeRegister register;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Clock In &amp; Out Times</h3>\r\n<hr>");
            if (register is not null)
            {
                // The trailing 0 or 1 becomes RequestTime's Type: 0 targets the clock-in and 1 the
                // clock-out. The clock-out link is offered only once a clock-out has been
                // recorded.
                builder.AddMarkupContent(1, "<p><a href=\"/timesheet/request-time/0\">Request Earlier Clock-in Time</a></p>");
                if (register.ClockOut.HasValue)
                    builder.AddMarkupContent(2, "<p><a href=\"/timesheet/request-time/1\">Request Earlier Clock-out Time</a></p>");
            }

            if (registers is not null)
            {
                builder.OpenElement(3, "table");
                builder.AddAttribute(4, "class", "table small table-striped");
                builder.AddMarkupContent(5, "<thead><tr><th>Date</th><th>Time In</th><th>Time Out</th></tr></thead>");
                builder.OpenElement(6, "tbody");
                // Sequence numbers stay fixed inside the loop, as Blazor's diff expects, so every
                // row reuses 7 to 13.
                foreach (var entry in registers)
                {
                    builder.OpenElement(7, "tr");
                    builder.OpenElement(8, "td");
                    builder.AddContent(9, entry.ClockIn.ToString("ddd dd MMM yyyy"));
                    builder.CloseElement();
                    builder.OpenElement(10, "td");
                    builder.AddContent(11, entry.ClockIn.ToString("HH:mm"));
                    builder.CloseElement();
                    builder.OpenElement(12, "td");
                    // A missing clock-out gives a null string and leaves the cell empty.
                    builder.AddContent(13, entry.ClockOut?.ToString("HH:mm"));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            // Both fields stay null until these calls finish, so a render that happens earlier
            // shows only the heading. The second call starts only after the first has completed.
            register = await sheet.GetRegisterTodayAsync(state.Id);
            registers = await sheet.GetRegistersAsync(state.Id);
        }
    }
}
