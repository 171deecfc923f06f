/*
 * Lists meetings for a class picked from a filter, and opens add, edit and delete dialogs for
 * them. OnParametersSetAsync fills the class dropdown: admins see active classes in active forms,
 * and other users see only the classes whose TeacherId matches theirs. Submitting the filter calls
 * GetEntries, which fetches that class's meetings into the card grid. The add and edit pop-ups are
 * coordinated through the shared State.VisiblePops list. Each opener adds a name, polls until it
 * is removed, then reloads the meetings. Delete polls the visible flag, which the InteractionBox
 * clears through its two-way binding, and then acts on the response.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.ResultDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using static AlrivelComponents.Components.InteractionBox;

namespace TeacherPortal.Pages.Meetings;

[Route("/meetings")]
public class Meetings: ComponentBase
{
    /// <summary>
    /// State supplies the role check, the user Id for filtering classes, and the VisiblePops list
    /// used to wait on the child pop-ups.
    /// </summary>
    [Inject] private State State { get; set; } = default!;
    /// <summary>
    /// Two ClassClient injections are used: klass for the admin path and klassRepo for the teacher
    /// path, each calling GetAllAsync.
    /// </summary>
    [Inject] private MercuryClient.Repos.ClientClass klassRepo { get; set; } = default!;
    [Inject] private MercuryClient.Repos.ClientClass klass { get; set; } = default!;
    [Inject] private MercuryClient.Repos.ClientMeeting meeting { get; set; } = default!;

    /// <summary>
    /// This holds the dropdown options. It stays null if GetAllAsync returns null, because of the
    /// null-conditional filtering, and the dropdown then shows only the placeholder option.
    /// </summary>
    private IEnumerable<ClassResult>? classes;
    /// <summary>
    /// This stays null until the filter is first submitted, so NoData shows on the first load.
    /// </summary>
    private IEnumerable<MeetingResult>? meetings;

    private class Entry
    {
        public MeetingResult Meeting { get; set; } = new();
        public string Class { get; set; } = String.Empty;
    }

    /// <summary>
    /// This is the EditForm model. Its Class property holds the selected class Id as a string and
    /// is what GetEntries sends to the meeting repo.
    /// </summary>
    private Filter filter = new();
    private string msg = String.Empty;
    /// <summary>
    /// These two fields are two-way bound to the delete InteractionBox. Delete sets them, and the
    /// dialog writes back the user's answer and closes itself by setting visible to false.
    /// </summary>
    private ResponseType responseType = ResponseType.No;
    private bool visible;
    /// <summary>
    /// addVisible and editVisible drive the Visible parameter of the AddMeeting and EditMeeting
    /// components rendered after the Authenticate block.
    /// </summary>
    private bool addVisible;
    private bool editVisible;
    /// <summary>
    /// This is the Id of the meeting being edited, passed to EditMeeting. OpenEdit sets it before
    /// making the pop-up visible.
    /// </summary>
    private long meetingId;

    class Filter
    {
        public string Class { get; set; } = String.Empty;
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Web.PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddContent(2, "Meetings");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\r\n");
        __builder.OpenComponent<global::AlrivelComponents.Components.Authenticate>(4);
        __builder.AddAttribute(5, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddMarkupContent(6, "<h3>Meetings</h3>\r\n    ");
            __builder2.OpenElement(7, "a");
            __builder2.AddAttribute(8, "class", "btn btn-link text-decoration-none");
            __builder2.AddAttribute(9, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OpenAdd));
            __builder2.AddMarkupContent(10, "<span class=\"oi oi-plus\"></span> Add new Meeting\r\n    ");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(11, "\r\n    <hr>\r\n    ");
            __builder2.OpenElement(12, "div");
            __builder2.AddAttribute(13, "class", "container");
            __builder2.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.EditForm>(14);
            __builder2.AddComponentParameter(15, "FormName", "form");
            __builder2.AddComponentParameter(16, "Enhance", true);
            __builder2.AddComponentParameter(17, "Model", filter);
            __builder2.AddComponentParameter(18, "class", "row g-2");
            // A valid submit of the filter form reloads the meeting cards for the currently
            // selected class.
            __builder2.AddComponentParameter(19, "OnValidSubmit", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Forms.EditContext>(this, GetEntries));
            __builder2.AddAttribute(20, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment<global::Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder3) => {
                __builder3.AddMarkupContent(21, "<h4>Filter</h4>\r\n            ");
                __builder3.OpenElement(22, "div");
                __builder3.AddAttribute(23, "class", "col-6");
                __builder3.OpenElement(24, "div");
                __builder3.AddAttribute(25, "class", "form-floating m-1");
                __builder3.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.InputSelect<string>>(26);
                __builder3.AddComponentParameter(27, "id", "class");
                __builder3.AddComponentParameter(28, "class", "form-select");
                // Value, ValueChanged and ValueExpression together form the two-way binding of
                // filter.Class. Selecting an option writes its value straight into the filter.
                __builder3.AddComponentParameter(29, "Value", filter.Class);
                __builder3.AddComponentParameter(30, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => filter.Class = __value, filter.Class)));
                __builder3.AddComponentParameter(31, "ValueExpression", (global::System.Linq.Expressions.Expression<global::System.Func<string>>)(() => filter.Class));
                __builder3.AddComponentParameter(32, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    // The placeholder option has an empty value, so submitting without a choice
                    // sends an empty class string to GetClassMeetingsAsync.
                    __builder4.AddMarkupContent(33, "<option value>Select a class</option>");
                    if (classes != null && classes.Any())
                    {
                        foreach (ClassResult item in classes)
                        {
                            __builder4.OpenElement(34, "option");
                            // The option value is the class Id, not its name, so filter.Class ends
                            // up holding an Id.
                            __builder4.AddAttribute(35, "value", item.Id);
                            __builder4.AddContent(36, item.Name);
                            __builder4.CloseElement();
                        }
                    }
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(37, "\r\n                    ");
                __builder3.AddMarkupContent(38, "<label for=\"class\">Class</label>");
                __builder3.CloseElement();
                __builder3.CloseElement();
                __builder3.AddMarkupContent(39, "\r\n            ");
                __builder3.AddMarkupContent(40, "<div class=\"col-6\"><input type=\"submit\" value=\"Submit\" class=\"btn btn-primary\"></div>");
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(41, "\r\n        <hr>\r\n        ");
            __builder2.OpenElement(42, "div");
            __builder2.AddAttribute(43, "class", "row g-2");
            if (meetings != null && meetings.Any())
            {
                foreach (MeetingResult entry in meetings)
                {
                    __builder2.OpenElement(44, "div");
                    __builder2.AddAttribute(45, "class", "col-md-6");
                    __builder2.OpenElement(46, "div");
                    __builder2.AddAttribute(47, "class", "card thumb-item");
                    __builder2.OpenElement(48, "div");
                    __builder2.AddAttribute(49, "class", "card-header text-center");
                    __builder2.OpenElement(50, "span");
                    __builder2.AddAttribute(51, "class", "card-title fw-bold text-info");
                    __builder2.AddContent(52, entry.Topic);
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(53, "\r\n                            ");
                    __builder2.OpenElement(54, "div");
                    __builder2.AddAttribute(55, "class", "card-body");
                    __builder2.OpenElement(56, "p");
                    __builder2.AddAttribute(57, "class", "m-0");
                    __builder2.AddMarkupContent(58, "<span class=\"oi oi-question-mark\"></span> Type: ");
                    __builder2.OpenElement(59, "b");
                    __builder2.AddContent(60, entry.Type.ToString());
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(61, "\r\n                                ");
                    __builder2.OpenElement(62, "p");
                    __builder2.AddAttribute(63, "class", "m-0");
                    __builder2.AddMarkupContent(64, "<span class=\"oi oi-external-link\"></span> Link: ");
                    __builder2.OpenElement(65, "b");
                    __builder2.OpenElement(66, "a");
                    __builder2.AddAttribute(67, "href", entry.Link);
                    __builder2.AddAttribute(68, "target", "_blank");
                    __builder2.AddContent(69, entry.Link);
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(70, "\r\n                                ");
                    __builder2.OpenElement(71, "p");
                    __builder2.AddAttribute(72, "class", "m-0");
                    __builder2.AddMarkupContent(73, "<span class=\"oi oi-key\"></span> Pass Code: ");
                    __builder2.OpenElement(74, "b");
                    __builder2.AddContent(75, entry.SecretCode);
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(76, "\r\n                                ");
                    __builder2.OpenElement(77, "p");
                    __builder2.AddAttribute(78, "class", "m-0");
                    __builder2.AddMarkupContent(79, "<span class=\"oi oi-calendar text-success\"></span> Starts: ");
                    __builder2.OpenElement(80, "b");
                    // Start and end times use a day/month/year 24-hour format. For example, a
                    // start at 2:05 pm renders its hour part as "14:05".
                    __builder2.AddContent(81, entry.StartTime.ToString("dd/MM/yyyy HH:mm"));
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(82, "\r\n                                ");
                    __builder2.OpenElement(83, "p");
                    __builder2.AddAttribute(84, "class", "m-0");
                    __builder2.AddMarkupContent(85, "<span class=\"oi oi-calendar text-danger\"></span> Ends: ");
                    __builder2.OpenElement(86, "b");
                    __builder2.AddContent(87, entry.EndTime.ToString("dd/MM/yyyy HH:mm"));
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(88, "\r\n                                ");
                    __builder2.OpenElement(89, "p");
                    __builder2.AddAttribute(90, "class", "m-0");
                    __builder2.AddMarkupContent(91, "<span class=\"oi oi-timer\"></span> Duration: ");
                    __builder2.OpenElement(92, "b");
                    __builder2.AddContent(93, entry.Duration);
                    __builder2.AddContent(94, " Minutes");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(95, "\r\n                                <hr>");
                    // The status checks run in order, so a meeting flagged both current and due
                    // shows "In Progress". Only a meeting that is neither current nor due shows
                    // "Expired".
                    if (entry.IsCurrent)
                    {
                        __builder2.AddMarkupContent(96, "<div class=\"alert alert-success text-center\"><span class=\"oi oi-info\"></span> <span class=\"text-secondary fst-italic fw-bold\">In Progress...</span></div>");
                    }
                    else if (entry.IsDue)
                    {
                        __builder2.AddMarkupContent(97, "<div class=\"alert alert-info text-center\"><span class=\"oi oi-info\"></span> <span class=\"text-secondary fst-italic fw-bold\">Due</span></div>");
                    }
                    else
                    {
                        __builder2.AddMarkupContent(98, "<div class=\"alert alert-danger text-center\"><span class=\"oi oi-info\"></span> <span class=\"text-secondary fst-italic fw-bold\">Expired</span></div>");
                    }
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(99, "\r\n                            ");
                    __builder2.OpenElement(100, "div");
                    __builder2.AddAttribute(101, "class", "card-footer text-center");
                    __builder2.OpenElement(102, "button");
                    __builder2.AddAttribute(103, "class", "btn btn-info btn-sm");
                    // Each foreach iteration has its own entry variable, so each card's edit and
                    // delete buttons capture that card's meeting Id.
                    __builder2.AddAttribute(104, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OpenEdit(entry.Id)));
                    __builder2.AddMarkupContent(105, "<span class=\"oi oi-pencil\"></span>");
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(106, " \r\n                                ");
                    __builder2.OpenElement(107, "button");
                    __builder2.AddAttribute(108, "class", "btn btn-danger btn-sm");
                    __builder2.AddAttribute(109, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => Delete(entry.Id)));
                    __builder2.AddMarkupContent(110, "<span class=\"oi oi-trash\"></span>");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
            }
            else
            {
                __builder2.OpenComponent<global::AlrivelComponents.Components.NoData>(111);
                __builder2.AddComponentParameter(112, "DetailData", "meetings");
                __builder2.CloseComponent();
            }
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(113, "\r\n    ");
            // This is the delete confirmation dialog. Because Response and Visible are bound
            // two-way, closing it updates responseType and visible on this page, which releases
            // the wait loop in Delete.
            __builder2.OpenComponent<global::AlrivelComponents.Components.InteractionBox>(114);
            __builder2.AddComponentParameter(115, "Title", "Confirm Deleting Meeting");
            __builder2.AddComponentParameter(116, "Type", MessageType.Danger);
            __builder2.AddComponentParameter(117, "Response", responseType);
            __builder2.AddComponentParameter(118, "ResponseChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::AlrivelComponents.Components.InteractionBox.ResponseType>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => responseType = __value, responseType)));
            __builder2.AddComponentParameter(119, "Visible", visible);
            __builder2.AddComponentParameter(120, "VisibleChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => visible = __value, visible)));
            __builder2.AddAttribute(121, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.AddMarkupContent(122, "<p>Are you sure you want to delete the meeting?</p>");
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(123, "\r\n");
        // The add pop-up is rendered outside Authenticate. It is shown only while OpenAdd keeps
        // addVisible true.
        __builder.OpenComponent<global::TeacherPortal.Pages.Meetings.AddMeeting>(124);
        __builder.AddComponentParameter(125, "Visible", addVisible);
        __builder.CloseComponent();
        __builder.AddMarkupContent(126, "\r\n");
        __builder.OpenComponent<global::TeacherPortal.Pages.Meetings.EditMeeting>(127);
        __builder.AddComponentParameter(128, "Visible", editVisible);
        // EditMeeting receives the Id last set by OpenEdit.
        __builder.AddComponentParameter(129, "Id", meetingId);
        __builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Admins get every class, narrowed to those that are active and whose form is active. The
        // result is materialised with ToList.
        if (State.IsAdmin)
        {
            classes = await klass.GetAllAsync();
            classes = classes?.Where(x => x.IsActive && x.Form.IsActive).ToList();
        }
        else
        {
            // Non-admins get only the classes whose TeacherId equals the current State.Id. This
            // filter is left deferred and is re-evaluated on each enumeration during rendering.
            classes = await klassRepo.GetAllAsync();
            classes = classes?.Where(x => x.TeacherId == State.Id);
        }
    }

    /// <summary>
    /// Fetches the meetings for the selected class and asks for a re-render. The explicit
    /// StateHasChanged matters when this is awaited from the async void openers and Delete, whose
    /// later steps run after the click's own automatic render.
    /// </summary>
    private async Task GetEntries()
    {
        meetings = await meeting.GetClassMeetingsAsync(filter.Class);
        StateHasChanged();
    }

    /// <summary>
    /// The first StateHasChanged shows the pop-up right away, before the method yields to its
    /// waiting loop.
    /// </summary>
    private async void OpenAdd()
    {
        addVisible = true;
        StateHasChanged();

        // Adding the name to the shared State.VisiblePops list opens a handshake. The loop polls
        // every millisecond until something else removes the name, which marks the pop-up as
        // finished.
        State.VisiblePops.Add("Add Meeting");
        while (State.VisiblePops.Contains("Add Meeting")) await Task.Delay(1);
        // The list is reloaded before the pop-up is hidden, so a meeting added in the pop-up
        // appears once it closes.
        await GetEntries();
        addVisible = false;
        StateHasChanged();
    }

    private async void OpenEdit(long id)
    {
        // meetingId is set before editVisible, so EditMeeting gets the right Id in the same render
        // that makes it visible.
        meetingId = id;
        editVisible = true;
        StateHasChanged();

        // This follows the same VisiblePops handshake as OpenAdd, using the name "Edit Meeting",
        // and ends with a reload and hide.
        State.VisiblePops.Add("Edit Meeting");
        while (State.VisiblePops.Contains("Edit Meeting")) await Task.Delay(1);
        await GetEntries();
        editVisible = false;
        StateHasChanged();
    }

    /// <summary>
    /// Opens the confirmation dialog and waits for it to close. The dialog appears because the
    /// click's EventCallback re-renders when this handler yields at its first await. The loop ends
    /// once the InteractionBox sets visible to false through its binding.
    /// </summary>
    private async void Delete(long id)
    {
        // The response is reset to No first, so an answer left over from an earlier dialog cannot
        // trigger a delete.
        responseType = ResponseType.No;
        visible = true;
        while (visible) await Task.Delay(1);

        // Only an explicit Yes deletes. Any other response leaves the meeting in place and does
        // not reload.
        if (responseType == ResponseType.Yes)
        {
            var result = await meeting.DeleteAsync(id);

            // The list is reloaded only when the delete reports success. On failure the cards stay
            // unchanged and no message is shown.
            if (result.IsSuccess)
            {
                await GetEntries();
            }
        }
    }
}
