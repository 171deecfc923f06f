/*
 * Lets the user propose a corrected clock-in or clock-out time for today's timesheet register,
 * with the route's Type choosing which. OnParametersSetAsync fetches today's register and copies
 * the matching hour and minute into two drop-downs, while the recorded times are shown read-only
 * above them. On a valid submit, SendRequest joins the register's date with the chosen hour and
 * minute and posts the result through the timesheet client. It then sets msg and css to report the
 * outcome under the button.
 */
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.Timesheet.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AlrivelSchooling.Dtos;
using MercuryClient.Repos;

namespace TeacherPortal.Pages.HomePages.Timesheets
{
    [Route("/timesheet/request-time/{Type:int}")]
    public class RequestTime: ComponentBase
    {
        [Inject] State state { get; set; }
        [Inject] ClientTimesheet sheet { get; set; }
        /// <summary>
        /// Taken from the route; 0 targets the clock-in, and any other value targets the clock-out.
        /// </summary>
        [Parameter] public int Type { get; set; }
        /// <summary>
        /// Serves only as the EditForm model. The values posted are built in SendRequest from
        /// Register, hour and min, and this field is then replaced by that new object.
        /// </summary>
        private TimeRequestPost request = new TimeRequestPost();
        /// <summary>
        /// Bootstrap text class for msg, always set together with it in SendRequest.
        /// </summary>
        private string css;
        private string msg;
        /// <summary>
        /// Today's register; while it is null the time boxes are blank and a submit sends nothing.
        /// </summary>
        private TimeRegister? Register;
        /// <summary>
        /// Selected hour (0–23) and minute (0–59). Both start at 0 and keep their value when there
        /// is no register or no clock-out to copy.
        /// </summary>
        private int hour;
        private int min;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Request Time</h3>");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row");
            builder.OpenComponent<EditForm>(3);
            // FormName identifies the form when it is posted during static server rendering, and
            // Enhance submits it through enhanced navigation instead of a full page load.
            builder.AddComponentParameter(4, "Enhance", true);
            builder.AddComponentParameter(5, "FormName", "registers");
            builder.AddComponentParameter(6, "Model", request);
            builder.AddComponentParameter(7, "class", "col-md-6");
            // SendRequest runs only after the EditForm's validation of request has passed.
            builder.AddComponentParameter(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SendRequest));
            // The EditContext argument is ignored; RenderForm draws the fields directly.
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment<EditContext>)(context => RenderForm));
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void RenderForm(RenderTreeBuilder builder)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "form-floating");
            builder.OpenElement(12, "input");
            builder.AddAttribute(13, "type", "text");
            builder.AddAttribute(14, "value", Register?.ClockIn.ToString("HH:mm"));
            builder.AddAttribute(15, "class", "form-control");
            // Both time boxes are disabled and only display today's recorded times for comparison.
            // A missing clock-out shows as an empty box.
            builder.AddAttribute(16, "disabled");
            builder.CloseElement();
            builder.AddMarkupContent(17, "<label>Time In</label>");
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "form-floating");
            builder.OpenElement(20, "input");
            builder.AddAttribute(21, "type", "text");
            builder.AddAttribute(22, "value", Register?.ClockOut?.ToString("HH:mm"));
            builder.AddAttribute(23, "class", "form-control");
            builder.AddAttribute(24, "disabled");
            builder.CloseElement();
            builder.AddMarkupContent(25, "<label>Time Out</label>");
            builder.CloseElement();

            builder.AddMarkupContent(26, "<h4>Request</h4>");

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "row");

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "col-5");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "form-floating");
            builder.OpenComponent<InputSelect<int>>(33);
            builder.AddComponentParameter(34, "class", "form-select text-end");
            builder.AddComponentParameter(35, "Value", hour);
            // ValueChanged writes the chosen option back into hour. ValueExpression is required by
            // InputSelect, which throws without it.
            builder.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => hour = value));
            builder.AddComponentParameter(37, "ValueExpression", (Expression<Func<int>>)(() => hour));
            builder.AddComponentParameter(38, "ChildContent", (RenderFragment)(options =>
            {
                for (int h = 0; h <= 23; h++)
                {
                    // Pads single digits, so 7 is shown as 07. The option value stays the plain
                    // integer, which InputSelect<int> parses back.
                    string text = h < 10 ? $"0{h}" : h.ToString();
                    options.OpenElement(39, "option");
                    options.AddAttribute(40, "value", h);
                    options.AddContent(41, text);
                    options.CloseElement();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(42, ":");

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "col-5");
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "form-floating");
            builder.OpenComponent<InputSelect<int>>(47);
            builder.AddComponentParameter(48, "class", "form-select");
            builder.AddComponentParameter(49, "Value", min);
            builder.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => min = value));
            builder.AddComponentParameter(51, "ValueExpression", (Expression<Func<int>>)(() => min));
            builder.AddComponentParameter(52, "ChildContent", (RenderFragment)(options =>
            {
                for (int m = 0; m <= 59; m++)
                {
                    string text = m < 10 ? $"0{m}" : m.ToString();
                    options.OpenElement(53, "option");
                    options.AddAttribute(54, "value", m);
                    options.AddContent(55, text);
                    options.CloseElement();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(56, "<input type=\"submit\" class=\"btn btn-primary\" value=\"Submit\">");
            builder.OpenElement(57, "p");
            // Until a submit has run, css and msg are both null and this paragraph renders empty.
            builder.AddAttribute(58, "class", css);
            builder.AddContent(59, msg);
            builder.CloseElement();
            builder.AddMarkupContent(60, "<p><a href=\"/\">&laquo; Back to Home</a></p>");
            builder.CloseElement();
        }

        protected override async Task OnParametersSetAsync()
        {
            Register = await sheet.GetRegisterTodayAsync(state.Id);
            if (Register is not null)
            {
                // Type 0 copies the clock-in. For any other Type, the clock-out is copied only if
                // one exists; otherwise hour and min keep their current values.
                if (Type == 0)
                {
                    hour = Register.ClockIn.Hour;
                    min = Register.ClockIn.Minute;
                }
                else
                {
                    if (Register.ClockOut.HasValue)
                    {
                        var timeOut = Register.ClockOut.Value;
                        hour = timeOut.Hour;
                        min = timeOut.Minute;
                    }
                }
            }
        }

        private async Task SendRequest()
        {
            // Clears the previous message first. If Register is null, the message stays empty and
            // no request is sent.
            msg = null;
            if (Register is not null)
            {
                // Only the date part of the register is used. For a clock-out request with no
                // clock-out yet, the clock-in's date is used instead: for example, Type 1 with
                // ClockOut null and 14:30 chosen gives the clock-in's date at 14:30.
                var date = Type == 0 ? DateOnly.FromDateTime(Register.ClockIn) : DateOnly.FromDateTime(Register.ClockOut ?? Register.ClockIn);
                // TimeOnly accepts these values because the selects offer only 0–23 and 0–59.
                var time = new TimeOnly(hour, min);
                var requestedTime = new DateTime(date, time);
                request = new TimeRequestPost
                {
                    RegisterId = Register.Id,
                    Time = requestedTime
                };
                // rs.IsSuccess decides which message and colour appear under the submit button.
                var rs = await sheet.AddAsync(request);
                if (rs.IsSuccess)
                {
                    msg = "Request time successfully sent.";
                    css = "text-success";
                }
                else
                {
                    msg = "Failed to send request time.";
                    css = "text-danger";
                }
            }
        }
    }
}
