/*
 * Renders the teacher log-in form and checks the entered ID and password through the injected
 * ClientTeacher repository. The inputs and the checkbox write straight into the credentials and
 * remember fields, and the submit button runs LogInAsync. While that runs, busy swaps the button
 * for a busy indicator. A successful check loads the teacher into the shared State and, when
 * remember is set, also calls repo.LogInAsync. After the first render, a non-null result from
 * repo.GetLocalAsync skips the form altogether. Both routes end in Navigate, which uses State.Url
 * once as the return address.
 */
using System.Linq.Expressions;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MercuryClient.Repos;

namespace TeacherPortal.Pages.HomePages;

[Layout(typeof(Layout.LogInLayout))]
[Route("/login")]
public class LogIn : ComponentBase
{
    /// <summary>
    /// Shared across pages: this component writes Teacher, and Navigate reads and clears Url.
    /// </summary>
    [Inject] State State { get; set; } = default!;
    [Inject] ClientTeacher repo { get; set; } = default!;
    [Inject] NavigationManager mgr { get; set; } = default!;

    /// <summary>
    /// Serves as the form model; the two text inputs fill its Id and Password.
    /// </summary>
    private Teacher credentials = new();
    private bool remember = false;
    private bool busy = false;
    /// <summary>
    /// Error text shown under the form, cleared at the start of each attempt and set on failure.
    /// </summary>
    private string msg = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, "Example School Teaching - Log in");
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\r\n\r\n");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "container");
        __builder.AddAttribute(6, "b-lci7dsd2wu");
        __builder.AddMarkupContent(7, "<h3 b-lci7dsd2wu><span class=\"oi oi-account-login\" b-lci7dsd2wu></span> Log In</h3>\r\n    ");
        __builder.AddMarkupContent(8, "<a href=\"/\" b-lci7dsd2wu><img src=\"images/logo.jpg\" alt=\"logo\" b-lci7dsd2wu></a>\r\n    ");
        __builder.OpenElement(9, "div");
        __builder.AddAttribute(10, "class", "row");
        __builder.AddAttribute(11, "b-lci7dsd2wu");
        __builder.OpenComponent<EditForm>(12);
        __builder.AddComponentParameter(13, "FormName", "form");
        __builder.AddComponentParameter(14, "Enhance", true);
        __builder.AddComponentParameter(15, "Model", credentials);
        __builder.AddAttribute(16, "ChildContent", (RenderFragment<EditContext>)(context => form =>
        {
            // teacher id
            form.OpenElement(17, "div");
            form.AddAttribute(18, "class", "form-floating");
            form.AddAttribute(19, "b-lci7dsd2wu");
            form.OpenElement(20, "input");
            form.AddAttribute(21, "type", "text");
            form.AddAttribute(22, "class", "form-control");
            form.AddAttribute(23, "id", "id");
            form.AddAttribute(24, "required");
            // The current Id is formatted into the input, and the onchange binder writes the
            // committed value back. So credentials.Id changes when the input fires its change
            // event, not on each keystroke.
            form.AddAttribute(25, "value", BindConverter.FormatValue(credentials.Id));
            form.AddAttribute(26, "onchange", EventCallback.Factory.CreateBinder(this, value => credentials.Id = value, credentials.Id));
            // Marks value as an attribute the browser edits, so the renderer diffs it against the
            // live input value.
            form.SetUpdatesAttributeName("value");
            form.AddAttribute(27, "b-lci7dsd2wu");
            form.CloseElement();
            form.AddMarkupContent(28, "\r\n                ");
            form.AddMarkupContent(29, "<label b-lci7dsd2wu>Teacher ID</label>");
            form.CloseElement();
            form.AddMarkupContent(30, "\r\n            ");

            // password
            form.OpenElement(31, "div");
            form.AddAttribute(32, "class", "form-floating");
            form.AddAttribute(33, "b-lci7dsd2wu");
            form.OpenElement(34, "input");
            form.AddAttribute(35, "type", "password");
            form.AddAttribute(36, "class", "form-control");
            form.AddAttribute(37, "id", "pwd");
            form.AddAttribute(38, "required");
            form.AddAttribute(39, "value", BindConverter.FormatValue(credentials.Password));
            form.AddAttribute(40, "onchange", EventCallback.Factory.CreateBinder(this, value => credentials.Password = value, credentials.Password));
            form.SetUpdatesAttributeName("value");
            form.AddAttribute(41, "b-lci7dsd2wu");
            form.CloseElement();
            form.AddMarkupContent(42, "\r\n                ");
            form.AddMarkupContent(43, "<label b-lci7dsd2wu>Teacher Password</label>");
            form.CloseElement();
            form.AddMarkupContent(44, "\r\n            ");

            // remember me
            form.OpenElement(45, "div");
            form.AddAttribute(46, "class", "form-check m-1");
            form.AddAttribute(47, "b-lci7dsd2wu");
            form.AddMarkupContent(48, "<label for=\"act\" class=\"form-check-label\" b-lci7dsd2wu>Remember me</label>\r\n                ");
            form.OpenComponent<InputCheckbox>(49);
            form.AddComponentParameter(50, "class", "form-check-input");
            form.AddComponentParameter(51, "id", "act");
            // InputCheckbox takes Value, ValueChanged and ValueExpression together; the expression
            // names remember as the field being edited.
            form.AddComponentParameter(52, "Value", remember);
            form.AddComponentParameter(53, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => remember = value));
            form.AddComponentParameter(54, "ValueExpression", (Expression<Func<bool>>)(() => remember));
            form.CloseComponent();
            form.CloseElement();

            // While an attempt is running, the submit button is not rendered and the busy
            // indicator takes its place.
            if (busy)
            {
                form.OpenComponent<AlrivelComponents.Components.Busy>(55);
                form.AddComponentParameter(56, "Inline", true);
                form.AddComponentParameter(57, "Visible", busy);
                form.AddComponentParameter(58, "Text", "Please wait...");
                form.CloseComponent();
            }
            else
            {
                form.OpenElement(59, "input");
                form.AddAttribute(60, "type", "submit");
                form.AddAttribute(61, "class", "btn btn-primary");
                form.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LogInAsync));
                form.AddAttribute(63, "value", "Submit");
                form.AddAttribute(64, "b-lci7dsd2wu");
                form.CloseElement();
            }

            form.OpenElement(65, "p");
            form.AddAttribute(66, "class", "text-danger");
            form.AddAttribute(67, "b-lci7dsd2wu");
            form.AddContent(68, msg);
            form.CloseElement();
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
    }

    /// <summary>
    /// Sets busy and re-renders before any awaited call, then authenticates and loads the teacher
    /// by the same Id. On success it navigates away; otherwise it puts a message in msg. The last
    /// two lines run on every path, including after Navigate, so busy is always cleared and the
    /// final state rendered.
    /// </summary>
    private async void LogInAsync()
    {
        busy = true;
        // Without this explicit render, the busy indicator would not show until the awaited calls
        // finished.
        StateHasChanged();

        msg = string.Empty;

        try
        {
            // The teacher record is fetched only after the ID and password pass authentication.
            if (await repo.AuthenticateAsync(credentials.Id, credentials.Password))
            {
                var teacher = await repo.GetTeacherAsync(credentials.Id);
               
                // A null record leaves State.Teacher as it was, but navigation still follows
                // below.
                if (teacher is not null)
                {
                    State.Teacher = teacher;

                    // repo.LogInAsync is called only when the box was ticked and a teacher record
                    // was found.
                    if (remember)
                    {
                        await repo.LogInAsync();
                    }
                }

                busy = false;
                Navigate();
            }
            else
            {
                // A false result gives a generic message, while an exception below appends its own
                // Message.
                msg = "Log in failed. Check your credentials and try again.";
            }
        }
        catch (Exception x)
        {
            msg = "Log in failed. " + x.Message;
        }

        busy = false;
        StateHasChanged();
    }

    /// <summary>
    /// Runs after the first render only, so the stored log-in from GetLocalAsync is checked once
    /// per component instance.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            var ls = await repo.GetLocalAsync();

            if (ls is not null)
            {
                // The explicit cast throws InvalidCastException if the stored value is not a
                // Teacher; the catch in LogInAsync does not cover this path.
                State.Teacher = (Teacher)ls;
                Navigate();
            }
        }
    }

    /// <summary>
    /// Reads State.Url and clears it at once, so a saved return address is used a single time. For
    /// example, Url "/timetable" sends the user there, and the next call goes to "/". A null or
    /// empty Url also goes to "/".
    /// </summary>
    private void Navigate()
    {
        var uri = State.Url;
        State.Url = null;

        if (!string.IsNullOrEmpty(uri))
        {
            // forceLoad and replace are both false, so this is client-side navigation that adds a
            // history entry.
            mgr.NavigateTo(uri, false, false);
        }
        else
        {
            mgr.NavigateTo("/");
        }
    }
}
