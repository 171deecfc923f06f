/*
 * Teachers use this Blazor page to pick a form and an in-progress exam, list the behaviour notes
 * for that pair, and add, edit or delete notes. OnParametersSetAsync fills the two dropdowns. The
 * select handlers only store formId and examId, and GetNotes fetches notes once both are set. Add
 * and Edit show a popup component, put a name into the shared State.VisiblePops collection, and
 * poll until that name is gone. They then reload the notes and hide the popup. Delete reloads the
 * list after a successful call.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.ResultDtos;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TeacherPortal.Pages.Exams.Comments;

[Route("/exams/behaviour-notes")]
public class BehaviourNotes : ComponentBase
{
    /// <summary>
    /// Shared state: State.Id picks which forms are loaded, and its VisiblePops collection is what
    /// Add and Edit wait on.
    /// </summary>
    [Inject]
    AlrivelSchooling.Dtos.State State { get; set; } = default!;
    [Inject]
    ClientStudent std { get; set; } = default!;
    [Inject]
    ClientExam xam { get; set; } = default!;
    [Inject]
    ClientNote bNote { get; set; } = default!;
    [Inject]
    ClientForm form { get; set; } = default!;
    /// <summary>
    /// formId starts empty and examId starts at zero, so GetNotes does nothing until both selects
    /// hold a real choice.
    /// </summary>
    string formId = string.Empty;
    long examId;
    /// <summary>
    /// These three lists stay null until loaded, and the render code checks each one for null
    /// before looping.
    /// </summary>
    IEnumerable<Exam>? exams;
    IEnumerable<Form>? forms;
    IEnumerable<BehaviourNoteResult>? notes;

    /// <summary>
    /// The render tree is hand-built. Each call site keeps a fixed sequence number, and the foreach
    /// loops reuse the same numbers for every item, so the diff matches elements between renders.
    /// Everything except the two popup components sits inside Authenticate's ChildContent.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Authenticate>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<PageTitle>(2);
            content.AddAttribute(3, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(4, "Behaviour Notes");
            }));
            content.CloseComponent();
            content.AddMarkupContent(5, "\r\n\r\n        ");
            content.AddMarkupContent(6, "<h3>Behaviour Notes</h3>\r\n        <hr>\r\n        ");

            content.OpenElement(7, "div");
            content.AddAttribute(8, "class", "container");

            content.OpenElement(9, "a");
            content.AddAttribute(10, "class", "btn btn-info");
            content.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Add));
            content.AddMarkupContent(12, "<span class=\"oi oi-plus\"></span> Add new behaviour note.\r\n            ");
            content.CloseElement();
            content.AddMarkupContent(13, "\r\n            ");

            content.OpenElement(14, "div");
            content.AddAttribute(15, "class", "row g-2");

            content.OpenElement(16, "div");
            content.AddAttribute(17, "class", "col-md-6");

            content.OpenElement(18, "div");
            content.AddAttribute(19, "class", "form-floating");
            content.OpenElement(20, "select");
            content.AddAttribute(21, "class", "form-select");
            // Changing the form only stores formId. The notes list is not refreshed until the Show
            // Behaviour Notes button is pressed.
            content.AddAttribute(22, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, GetForm));
            content.AddAttribute(23, "placeholder", "Class");
            content.OpenElement(24, "option");
            // The placeholder option has an empty value. Selecting it sends an empty string, which
            // sets formId back to empty, so GetNotes skips the fetch.
            content.AddAttribute(25, "value");
            content.AddContent(26, "Select form");
            content.CloseElement();
            if (forms is not null)
            {
                foreach (var y in forms)
                {
                    content.OpenElement(27, "option");
                    content.AddAttribute(28, "value", y.Id);
                    content.AddContent(29, y.Name);
                    content.CloseElement();
                }
            }
            content.CloseElement();
            content.AddMarkupContent(30, "\r\n                        ");
            content.AddMarkupContent(31, "<label for=\"form\">Form</label>");
            content.CloseElement();
            content.AddMarkupContent(32, "\r\n                    ");

            content.OpenElement(33, "div");
            content.AddAttribute(34, "class", "form-floating");
            content.OpenElement(35, "select");
            content.AddAttribute(36, "class", "form-select");
            // GetExam parses the selected option's value into examId.
            content.AddAttribute(37, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, GetExam));
            content.AddAttribute(38, "placeholder", "Class");
            content.OpenElement(39, "option");
            content.AddAttribute(40, "value");
            content.AddContent(41, "Select exam");
            content.CloseElement();
            if (exams is not null)
            {
                foreach (var exam in exams)
                {
                    content.OpenElement(42, "option");
                    content.AddAttribute(43, "value", exam.Id);
                    content.AddContent(44, exam.Description);
                    content.CloseElement();
                }
            }
            content.CloseElement();
            content.AddMarkupContent(45, "\r\n                        ");
            content.AddMarkupContent(46, "<label for=\"form\">Exam</label>");
            content.CloseElement();
            content.AddMarkupContent(47, "\r\n                    ");

            content.OpenElement(48, "button");
            content.AddAttribute(49, "type", "button");
            // This button is the only control that fetches notes directly. Add, Edit and Delete
            // call GetNotes themselves after they finish.
            content.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GetNotes));
            content.AddAttribute(51, "class", "btn btn-primary");
            content.AddContent(52, "Show Behaviour Notes");
            content.CloseElement();

            content.CloseElement();
            content.AddMarkupContent(53, "\r\n                ");

            content.OpenElement(54, "div");
            content.AddAttribute(55, "class", "col-md-6");
            // NoData is shown both before any fetch (notes is null) and when the fetch returns no
            // rows.
            if (notes is not null && notes.Any())
            {
                content.OpenElement(56, "table");
                content.AddAttribute(57, "class", "table table-striped small");
                content.AddMarkupContent(58, "<thead class=\"text-white bg-black\"><tr><th>Student</th>\r\n                                    <th>Note</th>\r\n                                    <th></th></tr></thead>\r\n                            ");
                content.OpenElement(59, "tbody");
                foreach (var x in notes)
                {
                    content.OpenElement(60, "tr");

                    content.OpenElement(61, "td");
                    content.AddContent(62, x.Student.FullName);
                    content.CloseElement();
                    content.AddMarkupContent(63, "\r\n                                        ");

                    content.OpenElement(64, "td");
                    // Only TypeOfNote.Bad is shown in red. Every other note type falls into the
                    // green branch.
                    if (x.Type == TypeOfNote.Bad)
                    {
                        content.OpenElement(65, "span");
                        content.AddAttribute(66, "class", "text-danger");
                        content.AddContent(67, x.Note);
                        content.CloseElement();
                    }
                    else
                    {
                        content.OpenElement(68, "span");
                        content.AddAttribute(69, "class", "text-success");
                        content.AddContent(70, x.Note);
                        content.CloseElement();
                    }
                    content.CloseElement();
                    content.AddMarkupContent(71, "\r\n                                        ");

                    content.OpenElement(72, "td");
                    content.AddAttribute(73, "class", "text-end");
                    content.OpenElement(74, "button");
                    content.AddAttribute(75, "type", "button");
                    content.AddAttribute(76, "class", "btn btn-sm btn-success");
                    // C# gives each foreach iteration a fresh x, so every row's button captures
                    // its own note Id.
                    content.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Edit(x.Id)));
                    content.AddMarkupContent(78, "<span class=\"oi oi-pencil\"></span>");
                    content.CloseElement();
                    content.AddMarkupContent(79, "\r\n                                            ");
                    content.OpenElement(80, "button");
                    content.AddAttribute(81, "type", "button");
                    content.AddAttribute(82, "class", "btn btn-sm btn-danger");
                    // The lambda returns the Delete call without awaiting it, so the event
                    // callback re-renders before the delete finishes. The refreshed list comes
                    // from the StateHasChanged inside GetNotes.
                    content.AddAttribute(83, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Delete(x.Id)));
                    content.AddMarkupContent(84, "<span class=\"oi oi-trash\"></span>");
                    content.CloseElement();
                    content.CloseElement();

                    content.CloseElement();
                }
                content.CloseElement();
                content.CloseElement();
            }
            else
            {
                content.OpenComponent<NoData>(85);
                content.AddComponentParameter(86, "DetailData", "behaviour notes");
                content.CloseComponent();
            }
            content.CloseElement();

            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(87, "\r\n");

        // Both popups are always in the render tree, outside Authenticate. Their Visible
        // parameters decide whether they show.
        builder.OpenComponent<AddBehaviourNote>(88);
        builder.AddComponentParameter(89, "Visible", addVisible);
        builder.CloseComponent();
        builder.AddMarkupContent(90, "\r\n");

        builder.OpenComponent<EditBehaviourNote>(91);
        builder.AddComponentParameter(92, "Visible", editVisible);
        // Edit sets the id field before it turns editVisible on, so the popup gets the chosen
        // note's Id on the same render that shows it.
        builder.AddComponentParameter(93, "Id", id);
        builder.CloseComponent();
    }

    private async Task GetNotes()
    {
        // Both values must be set. For example, with formId "F1" and examId 0, no request is made
        // and the current list stays as it is.
        if (examId > 0 && !string.IsNullOrEmpty(formId))
        {
            notes = await bNote.GetBehaviourNotesAsync(formId, examId);
            // OrderBy is deferred. The sort by student full name runs when the render enumerates
            // notes, once for Any and again for the foreach.
            if (notes is not null) notes = notes.OrderBy(x => x.Student.FullName);
            // This call is needed because Add, Edit and Delete reach GetNotes outside an event
            // callback, and nothing else would re-render after the data arrives.
            StateHasChanged();
        }
    }

    private void GetExam(ChangeEventArgs e)
    {
        if (e is not null && e.Value is not null)
        {
            // On failure TryParse sets its out value to zero. So "17" gives examId 17, while the
            // empty placeholder value gives 0, which turns GetNotes off again.
            long.TryParse(e.Value.ToString(), out examId);
        }
    }

    private void GetForm(ChangeEventArgs e)
    {
        if (e is not null && e.Value is not null)
        {
            // The value is known to be non-null here, so ToString is taken as non-null.
            formId = e.Value.ToString()!;
        }
    }
    /// <summary>
    /// The forms and exams lists are fetched again every time parameters are set, one after the
    /// other. Forms are filtered by State.Id.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        forms = await form.GetLocalFormsAsync(State.Id);
        exams = await xam.GetWipExamsAsync();
    }
    private async void Delete(long id)
    {
        // If the response is not a success, the list is not reloaded and still shows the old rows.
        var response = await bNote.DeleteAsync(id);
        if (response.IsSuccess)
            await GetNotes();
    }
    bool addVisible;
    private async void Add()
    {
        // The popup is shown and rendered before its name is registered.
        addVisible = true;
        StateHasChanged();

        // The name "Add Behaviour Note" is the key this method waits on, so the text must match
        // exactly wherever it is removed.
        State.VisiblePops.Add("Add Behaviour Note");
        // Each one-millisecond delay gives control back to the renderer, so the page keeps working
        // while this method waits for the name to leave VisiblePops.
        while (State.VisiblePops.Contains("Add Behaviour Note"))
        {
            await Task.Delay(1);
        }
        // Notes are reloaded before the popup is hidden, and only if a form and exam are still
        // selected.
        await GetNotes();

        addVisible = false;
        StateHasChanged();
    }
    long id;
    bool editVisible;
    private async void Edit(long id)
    {
        // The parameter shadows the field, so this.id is needed to store it for the
        // EditBehaviourNote component.
        this.id = id;
        editVisible = true;
        StateHasChanged();

        State.VisiblePops.Add("Edit Behaviour Note");
        // This is the same wait as in Add, keyed on "Edit Behaviour Note". The reload and hide
        // below run only after that name is removed.
        while (State.VisiblePops.Contains("Edit Behaviour Note"))
        {
            await Task.Delay(1);
        }
        await GetNotes();

        editVisible = false;
        StateHasChanged();
    }
}
