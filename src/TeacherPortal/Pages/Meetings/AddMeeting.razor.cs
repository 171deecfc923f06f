/*
 * Shows a popup form in which a teacher schedules a meeting, posts it through the meeting client,
 * and then opens a success box. BuildRenderTree lays out the popup and the message box by hand and
 * hands the form body to BuildForm. BuildForm's inputs write straight into the newMeeting post
 * object and into the separate date and time fields. OnParametersSetAsync fills the class list for
 * the teacher in the injected State, and the class select shows only its placeholder until that
 * call returns. On a valid submit, Add joins date and time into the start time, sends the post,
 * and sets either the success flag or the error text before asking for a re-render.
 */
using System.Globalization;
using System.Linq.Expressions;
using AlrivelComponents.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using AlrivelSchooling.Models.Enums;
using MercuryClient.Repos;

namespace TeacherPortal.Pages.Meetings;

public class AddMeeting : ComponentBase
{
    [Inject] private AlrivelSchooling.Dtos.State State { get; set; } = null!;
    [Inject] private ClientMeeting meeting { get; set; } = null!;
    [Inject] private ClientClass klass { get; set; } = null!;
    /// <summary>
    /// Controls only the popup: the parent sets it, and the popup's VisibleChanged callback writes
    /// the new value back into this property on the component itself.
    /// </summary>
    [Parameter] public bool Visible { get; set; }

    private MeetingPost newMeeting = new();
    /// <summary>
    /// Separate from Visible despite the similar name: it drives the success MessageBox, is set by
    /// Add after a successful post, and is reset when the box reports it has closed.
    /// </summary>
    private bool visible;
    private IEnumerable<ClassResult>? classes;
    /// <summary>
    /// date supplies only the calendar day and time only the time of day; Add drops the other half
    /// of each, so starting time at DateTime.Now just pre-fills the input with the current clock
    /// time.
    /// </summary>
    private DateTime date = DateTime.Today;
    private DateTime time = DateTime.Now;
    /// <summary>
    /// Error text shown in red under the submit button; while it is empty the paragraph shows
    /// nothing.
    /// </summary>
    private string msg = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals that the renderer uses to match frames between
        // renders; they keep rising through BuildForm (12–141) and resume at 142 below, so each
        // position in the tree keeps its own number.
        builder.OpenComponent<PopContainer>(0);
        builder.AddComponentParameter(1, "Title", "Add Meeting");
        builder.AddComponentParameter(2, "Visible", Visible);
        builder.AddComponentParameter(3, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => Visible = value));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(popup =>
        {
            popup.OpenComponent<EditForm>(5);
            popup.AddComponentParameter(6, "FormName", "form");
            popup.AddComponentParameter(7, "Enhance", true);
            popup.AddComponentParameter(8, "class", "row");
            popup.AddComponentParameter(9, "Model", newMeeting);
            // Add runs only after EditForm validation passes, and the browser's own required, min
            // and maxlength checks on the inputs hold back submission before that.
            popup.AddComponentParameter(10, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Add));
            // The EditContext argument is ignored; the whole form body comes from BuildForm.
            popup.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => form => BuildForm(form)));
            popup.CloseComponent();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(142, "\r\n");
        builder.OpenComponent<MessageBox>(143);
        builder.AddComponentParameter(144, "Type", MessageBox.MessageType.Success);
        builder.AddComponentParameter(145, "Title", "Success");
        builder.AddComponentParameter(146, "Visible", visible);
        builder.AddComponentParameter(147, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => visible = value));
        builder.AddAttribute(148, "ChildContent", (RenderFragment)(box =>
            box.AddMarkupContent(149, "<p>The meeting has been successfully added.</p>")));
        builder.CloseComponent();
    }

    private void BuildForm(RenderTreeBuilder form)
    {
        form.OpenElement(12, "div");
        form.AddAttribute(13, "class", "col-md-6");

        form.OpenElement(14, "div");
        form.AddAttribute(15, "class", "form-floating m-1");
        form.OpenComponent<InputSelect<string>>(16);
        form.AddAttribute(17, "type", "text");
        form.AddAttribute(18, "id", "class");
        form.AddAttribute(19, "class", "form-select");
        form.AddAttribute(20, "placeholder", "Class");
        form.AddComponentParameter(21, "Value", newMeeting.ClassId);
        form.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value => newMeeting.ClassId = value));
        // InputSelect needs ValueExpression to identify the field for the EditContext and throws
        // without it; Value and ValueChanged are the two halves of the binding on
        // newMeeting.ClassId.
        form.AddComponentParameter(23, "ValueExpression", (Expression<Func<string>>)(() => newMeeting.ClassId));
        form.AddAttribute(24, "ChildContent", (RenderFragment)(options =>
        {
            // The empty value on this first option means that an unchosen class binds as an empty
            // string.
            options.AddMarkupContent(25, "<option value>Select class</option>");
            if (classes != null && classes.Any())
            {
                foreach (var x in classes)
                {
                    // Every option reuses sequences 26–28, so the options are matched by position
                    // from one render to the next.
                    options.OpenElement(26, "option");
                    options.AddAttribute(27, "value", x.Id);
                    options.AddContent(28, x.Name);
                    options.CloseElement();
                }
            }
        }));
        form.CloseComponent();
        form.AddMarkupContent(29, "\r\n                ");
        form.AddMarkupContent(30, "<label for=\"class\">Class</label>");
        form.CloseElement();

        form.AddMarkupContent(31, "\r\n            ");
        form.OpenElement(32, "div");
        form.AddAttribute(33, "class", "form-floating m-1");
        form.OpenElement(34, "input");
        form.AddAttribute(35, "type", "text");
        form.AddAttribute(36, "id", "topic");
        form.AddAttribute(37, "class", "form-control");
        form.AddAttribute(38, "placeholder", "Topic");
        form.AddAttribute(39, "required");
        form.AddAttribute(40, "maxlength", "25");
        form.AddAttribute(41, "value", BindConverter.FormatValue(newMeeting.Topic, culture: null));
        // Manual two-way binding: value is formatted on each render, and the binder writes the
        // text back into newMeeting.Topic when the change is committed.
        form.AddAttribute(42, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => newMeeting.Topic = value, newMeeting.Topic, culture: null));
        // Marks onchange as a handler that updates value, so the renderer keeps its recorded value
        // in step with what the user typed.
        form.SetUpdatesAttributeName("value");
        form.CloseElement();
        form.AddMarkupContent(43, "\r\n                ");
        form.AddMarkupContent(44, "<label for=\"topic\">Topic</label>");
        form.CloseElement();

        form.AddMarkupContent(45, "\r\n            ");
        form.OpenElement(46, "div");
        form.AddAttribute(47, "class", "form-floating m-1");
        form.OpenComponent<InputSelect<TypeOfMeeting>>(48);
        form.AddAttribute(49, "id", "board");
        form.AddAttribute(50, "class", "form-control");
        form.AddAttribute(51, "placeholder", "Board");
        form.AddAttribute(52, "required", true);
        form.AddComponentParameter(53, "Value", newMeeting.Type);
        form.AddComponentParameter(54, "ValueChanged", EventCallback.Factory.Create<TypeOfMeeting>(this, value => newMeeting.Type = value));
        form.AddComponentParameter(55, "ValueExpression", (Expression<Func<TypeOfMeeting>>)(() => newMeeting.Type));
        form.AddAttribute(56, "ChildContent", (RenderFragment)(options =>
        {
            options.AddMarkupContent(57, "<option value>Select type</option>");
            // Options come from Enum.GetValues, so every TypeOfMeeting member gets an option,
            // labelled with the member's name.
            foreach (var y in Enum.GetValues<TypeOfMeeting>())
            {
                options.OpenElement(58, "option");
                options.AddAttribute(59, "value", y);
                options.AddContent(60, y.ToString());
                options.CloseElement();
            }
        }));
        form.CloseComponent();
        form.AddMarkupContent(61, "\r\n                ");
        form.AddMarkupContent(62, "<label for=\"board\">Type</label>");
        form.CloseElement();

        form.AddMarkupContent(63, "\r\n            ");
        form.OpenElement(64, "div");
        form.AddAttribute(65, "class", "form-floating m-1");
        form.OpenElement(66, "input");
        form.AddAttribute(67, "type", "date");
        form.AddAttribute(68, "id", "date");
        form.AddAttribute(69, "class", "form-control");
        form.AddAttribute(70, "placeholder", "Date");
        form.AddAttribute(71, "required");
        // yyyy-MM-dd in the invariant culture is the format a date input reads and writes,
        // whatever the user's culture.
        form.AddAttribute(72, "value", BindConverter.FormatValue(date, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        form.AddAttribute(73, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime value) => date = value, date, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        form.SetUpdatesAttributeName("value");
        form.CloseElement();
        form.AddMarkupContent(74, "\r\n                ");
        form.AddMarkupContent(75, "<label for=\"date\">Date</label>");
        form.CloseElement();

        form.AddMarkupContent(76, "\r\n            ");
        form.OpenElement(77, "div");
        form.AddAttribute(78, "class", "form-floating m-1");
        form.OpenElement(79, "input");
        form.AddAttribute(80, "type", "time");
        form.AddAttribute(81, "id", "time");
        form.AddAttribute(82, "class", "form-control");
        form.AddAttribute(83, "placeholder", "Time");
        // step 1 lets the time input show and accept seconds, which matches the HH:mm:ss format
        // used to format and parse it.
        form.AddAttribute(84, "step", "1");
        form.AddAttribute(85, "required");
        form.AddAttribute(86, "value", BindConverter.FormatValue(time, "HH:mm:ss", CultureInfo.InvariantCulture));
        form.AddAttribute(87, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime value) => time = value, time, "HH:mm:ss", CultureInfo.InvariantCulture));
        form.SetUpdatesAttributeName("value");
        form.CloseElement();
        form.AddMarkupContent(88, "\r\n                ");
        form.AddMarkupContent(89, "<label for=\"time\">Start Time</label>");
        form.CloseElement();
        form.CloseElement();

        form.AddMarkupContent(90, "\r\n        ");
        form.OpenElement(91, "div");
        form.AddAttribute(92, "class", "col-md-6");

        form.OpenElement(93, "div");
        form.AddAttribute(94, "class", "form-floating m-1");
        form.OpenElement(95, "input");
        form.AddAttribute(96, "type", "number");
        form.AddAttribute(97, "id", "possible");
        form.AddAttribute(98, "class", "form-control");
        form.AddAttribute(99, "min", "1");
        form.AddAttribute(100, "placeholder", "Date");
        form.AddAttribute(101, "required");
        form.AddAttribute(102, "value", BindConverter.FormatValue(newMeeting.Duration, CultureInfo.InvariantCulture));
        // An entry that cannot be parsed as an int leaves Duration at its previous value; min 1
        // stops the browser from submitting zero or less.
        form.AddAttribute(103, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => newMeeting.Duration = value, newMeeting.Duration, CultureInfo.InvariantCulture));
        form.SetUpdatesAttributeName("value");
        form.CloseElement();
        form.AddMarkupContent(104, "\r\n                ");
        form.AddMarkupContent(105, "<label for=\"possible\">Duration</label>");
        form.CloseElement();

        form.AddMarkupContent(106, "\r\n            ");
        form.OpenElement(107, "div");
        form.AddAttribute(108, "class", "form-floating m-1");
        form.OpenComponent<InputTextArea>(109);
        form.AddComponentParameter(110, "rows", "5");
        form.AddComponentParameter(111, "id", "ans");
        form.AddComponentParameter(112, "required", true);
        form.AddComponentParameter(113, "placeholder", "Link");
        form.AddComponentParameter(114, "class", "form-control");
        form.AddComponentParameter(115, "style", "height:100%; width:100%; resize: none;");
        form.AddComponentParameter(116, "Value", newMeeting.Link);
        form.AddComponentParameter(117, "ValueChanged", EventCallback.Factory.Create<string>(this, value => newMeeting.Link = value));
        form.AddComponentParameter(118, "ValueExpression", (Expression<Func<string>>)(() => newMeeting.Link));
        form.CloseComponent();
        form.AddMarkupContent(119, "\r\n                ");
        form.AddMarkupContent(120, "<label class=\"col-form-label\" for=\"ans\">Link:</label>");
        form.CloseElement();

        form.AddMarkupContent(121, "\r\n            ");
        form.OpenElement(122, "div");
        form.AddAttribute(123, "class", "form-floating m-1");
        form.OpenElement(124, "input");
        form.AddAttribute(125, "type", "text");
        form.AddAttribute(126, "id", "code");
        form.AddAttribute(127, "class", "form-control");
        form.AddAttribute(128, "placeholder", "Secret Code");
        form.AddAttribute(129, "required");
        form.AddAttribute(130, "maxlength", "25");
        form.AddAttribute(131, "value", BindConverter.FormatValue(newMeeting.SecretCode, culture: null));
        form.AddAttribute(132, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => newMeeting.SecretCode = value, newMeeting.SecretCode, culture: null));
        form.SetUpdatesAttributeName("value");
        form.CloseElement();
        form.AddMarkupContent(133, "\r\n                ");
        form.AddMarkupContent(134, "<label for=\"code\">Secret Code</label>");
        form.CloseElement();

        form.AddMarkupContent(135, "\r\n            ");
        form.OpenElement(136, "div");
        form.AddAttribute(137, "class", "form-floating m-1");
        form.AddMarkupContent(138, "<input type=\"submit\" value=\"Submit\" class=\"btn btn-primary\">\r\n                ");
        form.OpenElement(139, "p");
        form.AddAttribute(140, "class", "text-danger");
        // msg stays empty until a post fails and is cleared again by the next successful one.
        form.AddContent(141, msg);
        form.CloseElement();
        form.CloseElement();
        form.CloseElement();
    }

    /// <summary>
    /// Runs before the first render and again whenever the parent passes parameters, for instance
    /// when Visible changes, so the class list is fetched again each time.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        classes = await klass.GetClassesByTeacherAsync(State.Id, false);
    }

    /// <summary>
    /// async void because it is handed to EventCallback as a plain Action: the callback's own
    /// re-render happens at the first await, before the response arrives, so the StateHasChanged at
    /// the end is what shows the result.
    /// </summary>
    private async void Add()
    {
        // Example: a date input holding day D and a time input holding 09:15:30 give StartTime D
        // at 09:15:30; the day part of time and any time part of date are discarded.
        var dateTime = date.Date;
        var timeOfDay = time.TimeOfDay;
        newMeeting.StartTime = dateTime + timeOfDay;
        var response = await meeting.AddAsync(newMeeting);
        // On success the form keeps its entered values; only the message is cleared and the
        // success box is opened.
        if (response.IsSuccess)
        {
            msg = string.Empty;
            visible = true;
        }
        else
        {
            msg = "Failed to add the meeting.";
        }
        StateHasChanged();
    }
}
