/*
 * Blazor page where a teacher picks an exam and a class, then sees the report cards for that pair.
 * OnParametersSetAsync fills the two dropdowns: exams newest first, and classes sorted by name.
 * Admins get every class; other users get only the classes for their State id. Both dropdown
 * handlers write the shared examId and formId fields, and a fetch runs only when both are set. The
 * results render as one collapsible block per student, built by static helpers that each open
 * their own fragment.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace TeacherPortal.Pages.Exams;

[Route("/exams/class-results")]
public class ClassResults : ComponentBase
{
    /// <summary>
    /// Feeds the Busy overlay's Visible parameter. GetForm sets it to true just before the fetch
    /// and back to false after the fetch.
    /// </summary>
    private bool busy;
    private IEnumerable<Exam>? exams;
    private IEnumerable<ReportCard>? reportCards;
    private IEnumerable<Form>? forms;
    /// <summary>
    /// Zero means no exam is chosen. The report-card list is shown only when this is above zero.
    /// </summary>
    private long examId;
    /// <summary>
    /// Keeps the last class value so that GetExam can replay it through GetForm when the exam
    /// changes.
    /// </summary>
    private string formId = string.Empty;

    [Inject] private AlrivelSchooling.Dtos.State State { get; set; } = default!;
    [Inject] private ClientForm fom { get; set; } = default!;
    [Inject] private ClientReport report { get; set; } = default!;
    [Inject] private ClientExam xam { get; set; } = default!;

    /// <summary>
    /// The page title sits outside Authenticate, and all other content is passed to Authenticate as
    /// its ChildContent.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Class Results")));
        builder.CloseComponent();

        builder.OpenComponent<Authenticate>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h3>Class Results</h3><hr>");

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "row");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "col-md-6");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "form-floating");
        builder.OpenElement(7, "select");
        builder.AddAttribute(8, "class", "form-select");
        // Creating the callback with this as receiver makes the component re-render after GetExam
        // returns.
        builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, GetExam));
        builder.AddAttribute(10, "id", "exam");
        builder.OpenElement(11, "option");
        // The placeholder option has no real value, so picking it reaches the handlers as an empty
        // value. That empty value fails their IsNullOrEmpty checks.
        builder.AddAttribute(12, "value");
        builder.AddContent(13, "Select an exam");
        builder.CloseElement();
        if (exams is not null)
        {
            foreach (var exam in exams)
            {
                builder.OpenElement(14, "option");
                builder.AddAttribute(15, "value", exam.Id);
                builder.AddContent(16, exam.Description);
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.AddMarkupContent(17, "<label for=\"exam\">Exam</label>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "col-md-6");
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "form-floating");
        builder.OpenElement(22, "select");
        builder.AddAttribute(23, "class", "form-select");
        // GetForm is async void, so the callback treats it as a plain action. It re-renders only
        // once the first await is reached, which is why GetForm also calls StateHasChanged itself.
        builder.AddAttribute(24, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, GetForm));
        builder.AddAttribute(25, "id", "form");
        builder.OpenElement(26, "option");
        builder.AddAttribute(27, "value");
        builder.AddContent(28, "Select a class");
        builder.CloseElement();
        if (forms is not null)
        {
            foreach (var form in forms)
            {
                builder.OpenElement(29, "option");
                builder.AddAttribute(30, "value", form.Id);
                builder.AddContent(31, form.Name);
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.AddMarkupContent(32, "<label for=\"form\">Class</label>");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        // Cards from an earlier fetch stay in the field, but the examId check hides them when the
        // exam placeholder is picked again. In that case NoData is shown instead.
        if (reportCards is not null && reportCards.Any() && examId > 0)
        {
            foreach (var card in reportCards)
            {
                // Wrapping each card in a fragment gives RenderReportCard its own sequence-number
                // scope, starting at 0.
                builder.AddContent(33, (RenderFragment)(cardBuilder => RenderReportCard(cardBuilder, card)));
            }
        }
        else
        {
            builder.OpenComponent<NoData>(34);
            builder.AddComponentParameter(35, "DetailData", "report cards");
            builder.CloseComponent();
        }

        // The overlay is always in the tree, and only its Visible value changes.
        builder.OpenComponent<Busy>(36);
        builder.AddComponentParameter(37, "Visible", busy);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds a details element whose summary is the student's name. The header rows, subject
    /// entries, behaviour notes and class teacher comment follow inside it.
    /// </summary>
    private static void RenderReportCard(RenderTreeBuilder builder, ReportCard card)
    {
        builder.OpenElement(0, "details");
        builder.OpenElement(1, "summary");
        builder.AddContent(2, card.Student.FullName);
        builder.CloseElement();

        AddRow(builder, 3, "Student:", card?.Student?.FullName);
        AddRow(builder, 4, "Class:", card?.Student?.Form.Name);
        AddRow(builder, 5, "Exam:", card?.Exam?.Description);

        // The date is formatted as day/month/year. An exam without a closing date shows today's
        // date instead.
        var closingDate = card?.Exam?.ClosingDate;
        AddRow(builder, 6, "Date:", date =>
        {
            date.OpenElement(0, "span");
            date.AddContent(1, closingDate.HasValue
                ? closingDate.Value.ToString("dd/MM/yyyy")
                : DateTime.Today.ToString("dd/MM/yyyy"));
            date.CloseElement();
        });

        builder.AddMarkupContent(7, "<hr><h5>Academic Performance</h5>");

        // The average, position and admin comment rows appear only when at least one subject entry
        // exists. Otherwise an info alert takes their place.
        if (card?.Entries is not null && card.Entries.Any())
        {
            foreach (var entry in card.Entries)
            {
                builder.AddContent(8, (RenderFragment)(entryBuilder => RenderEntry(entryBuilder, entry)));
            }

            AddRow(builder, 9, "Average Mark:", $"{card?.AverageMark}%");
            AddRow(builder, 10, "Class Position:", card?.ClassPosition);
            AddRow(builder, 11, "Admin Comment:", card?.AdminComment);
        }
        else
        {
            builder.AddMarkupContent(12, "<div class=\"alert alert-info text-center\">No subjects found.</div>");
        }

        builder.AddMarkupContent(13, "<hr><h5>Behaviour Summary</h5>");

        // Only notes typed Good or Bad are listed. Each group is a deferred query over the same
        // notes collection.
        if (card?.BehaviourNotes is not null)
        {
            var notes = card.BehaviourNotes;
            var goodNotes = notes.Where(x => x.Type == TypeOfNote.Good);
            var badNotes = notes.Where(x => x.Type == TypeOfNote.Bad);

            // AddNotes emits nothing for an empty group, so a card with only good notes shows no
            // Bad Notes heading.
            builder.AddContent(14, (RenderFragment)(good => AddNotes(good, "note-entry text-success", "Good Notes", goodNotes)));
            builder.AddContent(15, (RenderFragment)(bad => AddNotes(bad, "note-entry text-danger", "Bad Notes", badNotes)));
        }

        // This row is rendered whether or not the card has entries or notes.
        AddRow(builder, 16, "Class Teacher's Comment:", card?.ClassTeacherComment);

        builder.CloseElement();
    }

    /// <summary>
    /// Renders one grid row per subject. Mark and symbol use the success colour when IsPass is true
    /// and the danger colour otherwise.
    /// </summary>
    private static void RenderEntry(RenderTreeBuilder builder, ReportEntry entry)
    {
        var result = entry.IsPass ? "text-success" : "text-danger";

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row subject-row");

        AddColumn(builder, 2, "col-md-2", "SUBJECT", "report-entry", x => x.AddContent(0, entry.Subject));
        AddColumn(builder, 3, "col-md-1", "MARK (%)", "report-entry " + result, x => x.AddContent(0, entry.Mark));
        AddColumn(builder, 4, "col-md-1", "SYMBOL", "report-entry " + result, x => x.AddContent(0, entry.Symbol));
        AddColumn(builder, 5, "col-md-1", "POSITION", "report-entry", x => x.AddContent(0, entry.Position));
        AddColumn(builder, 6, "col-md-1", "CONSULT. (%)", "report-entry", x =>
        {
            // An absent consultation value still renders a span holding a non-breaking space, so
            // the cell is never empty.
            if (entry.Consultation.HasValue)
            {
                x.OpenElement(0, "span");
                x.AddContent(1, entry.Consultation);
                x.CloseElement();
            }
            else
            {
                x.AddMarkupContent(2, "<span>&nbsp;</span>");
            }
        });
        AddColumn(builder, 7, "col-md-5", "COMMENT", "report-entry", x => x.AddContent(0, entry.Comment));
        AddColumn(builder, 8, "col-md-1", "TEACHER", "report-entry", x =>
        {
            x.OpenElement(0, "span");
            x.AddAttribute(1, "class", "text-center");
            x.AddContent(2, entry.Teacher);
            x.CloseElement();
        });

        builder.CloseElement();
    }

    /// <summary>
    /// Emits a titled cell: the outer div takes the grid width class, the first inner div holds the
    /// header text, and the second holds the content styled with entryClass. The wrapping fragment
    /// keeps the inner sequence numbers local to each call.
    /// </summary>
    private static void AddColumn(RenderTreeBuilder builder, int sequence, string column, string title, string entryClass, RenderFragment content)
    {
        builder.AddContent(sequence, (RenderFragment)(x =>
        {
            x.OpenElement(0, "div");
            x.AddAttribute(1, "class", column);
            x.OpenElement(2, "div");
            x.AddAttribute(3, "class", "report-title");
            x.AddContent(4, title);
            x.CloseElement();
            x.OpenElement(5, "div");
            x.AddAttribute(6, "class", entryClass);
            x.AddContent(7, content);
            x.CloseElement();
            x.CloseElement();
        }));
    }

    /// <summary>
    /// Delegates to the fragment overload, so a null value gives an empty bold cell.
    /// </summary>
    private static void AddRow(RenderTreeBuilder builder, int sequence, string label, string? value)
    {
        AddRow(builder, sequence, label, x => x.AddContent(0, value));
    }

    /// <summary>
    /// Renders a label-value pair as two half-width columns, with the label right-aligned and the
    /// value in bold.
    /// </summary>
    private static void AddRow(RenderTreeBuilder builder, int sequence, string label, RenderFragment value)
    {
        builder.AddContent(sequence, (RenderFragment)(x =>
        {
            x.OpenElement(0, "div");
            x.AddAttribute(1, "class", "row");
            x.OpenElement(2, "div");
            x.AddAttribute(3, "class", "col-6 text-end");
            x.AddContent(4, label);
            x.CloseElement();
            x.OpenElement(5, "div");
            x.AddAttribute(6, "class", "col-6 fw-bold");
            x.AddContent(7, value);
            x.CloseElement();
            x.CloseElement();
        }));
    }

    /// <summary>
    /// Returns before writing any markup when the group is null or empty. Any, Count and the loop
    /// each enumerate the deferred query again. With three good notes, the heading reads "Good
    /// Notes (3)".
    /// </summary>
    private static void AddNotes(RenderTreeBuilder builder, string cssClass, string title, IEnumerable<BehaviourNote>? notes)
    {
        if (notes is null || !notes.Any())
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", cssClass);
        builder.OpenElement(2, "h6");
        builder.AddAttribute(3, "class", "fw-bold");
        builder.AddContent(4, $"{title} ({notes.Count()})");
        builder.CloseElement();
        builder.OpenElement(5, "ol");
        foreach (var note in notes)
        {
            builder.OpenElement(6, "li");
            builder.AddContent(7, note.Note);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// An empty value gives examId 0; anything else must parse as a long, which the option values
    /// from exam.Id do. The stored class is then replayed, without awaiting, so changing the exam
    /// refetches cards for the class already chosen.
    /// </summary>
    private void GetExam(ChangeEventArgs e)
    {
        var value = e?.Value?.ToString();
        examId = string.IsNullOrEmpty(value) ? 0 : long.Parse(value);
        GetForm(new ChangeEventArgs { Value = formId });
    }

    /// <summary>
    /// Assigns formId before checking it, so a placeholder pick clears the class that GetExam will
    /// replay. The first StateHasChanged shows the overlay before the await, and the second shows
    /// the results after it.
    /// </summary>
    private async void GetForm(ChangeEventArgs e)
    {
        var value = e?.Value?.ToString();
        formId = value;
        if (!string.IsNullOrEmpty(value) && examId > 0)
        {
            busy = true;
            StateHasChanged();

            try
            {
                reportCards = await report.GetReportCardsAsync(formId, examId);
            }
            catch (Exception)
            {
                // Any failure in the call clears the list, which makes the page fall back to
                // NoData.
                reportCards = null;
            }

            busy = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Runs on every parameter set and reloads both lists. The exam list is fetched before the
    /// user's role is checked.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        exams = await xam.GetExamsAsync();
        if (State.IsAdmin)
        {
            var all = await fom.GetAllAsync();
            // Each item from GetAllAsync is converted to Form by explicit cast. A null result
            // leaves forms null, and the class dropdown then holds only its placeholder.
            forms = all?.Select(x => (Form)x);
        }
        else
        {
            forms = await fom.GetLocalFormsAsync(State.Id);
        }
        
        if (exams is not null)
        {
            // Sorts by ClosingDate, latest first, so the most recent exam appears at the top of
            // the dropdown.
            exams = exams.OrderByDescending(x => x.ClosingDate);
        }
        
        if (forms is not null)
        {
            forms = forms.OrderBy(x => x.Name);
        }
    }
}
