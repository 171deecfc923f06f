/*
 * Blazor page where a teacher builds and saves the list of work items (each with a percentage
 * weight) that make up an exam's papers. OnParametersSetAsync fills the exam and class dropdowns.
 * Picking a class loads its recent exam-type work, and picking an exam records examId; both then
 * call GetEntries, which reloads the saved papers once both choices are set. Add and Remove edit
 * the shared entries list and keep percent equal to its weight total. Save posts the list only
 * when that total is 100 or 0, and shows the outcome in the MessageBox.
 */
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using AlrivelComponents.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;
using Microsoft.AspNetCore.Components.Web;
using System.Globalization;
using System.Linq.Expressions;

namespace TeacherPortal.Pages.Exams
{
    [Route("/exams/exam-papers")]
    public class ExamPapers : ComponentBase
    {
        //The service classes used
        [Inject]
        private State State { get; set; } = null!;
        /// <summary>
        /// Supplies the work items of the selected class for the "Select work" dropdown.
        /// </summary>
        [Inject]
        private ClientWork work { get; set; } = null!;
        /// <summary>
        /// Loads the classes shown in the first dropdown.
        /// </summary>
        [Inject]
        private ClientClass subj { get; set; } = null!;
        /// <summary>
        /// Reads the papers already stored for a class and exam pair, and saves the edited list.
        /// </summary>
        [Inject]
        private ClientExamTest tst { get; set; } = null!;
        /// <summary>
        /// Supplies the work-in-progress exams for the second dropdown and looks up a single exam
        /// when one is picked.
        /// </summary>
        [Inject]
        private ClientExam xam { get; set; } = null!;

        /// <summary>
        /// title, type and boxMessage are only set by Save and feed the MessageBox at the end of
        /// the render tree.
        /// </summary>
        private string title = string.Empty;
        private MessageBox.MessageType type = MessageBox.MessageType.Question;
        private Exam exam = new();
        private string subjectClass = string.Empty;
        /// <summary>
        /// Model of the EditForm. It is never reset, so after Add the same Work and Weight stay
        /// selected for the next entry.
        /// </summary>
        private Entry currentEntry = new();
        /// <summary>
        /// Set by the class dropdown. With examId it gates GetEntries, and it stays empty until a
        /// class is chosen.
        /// </summary>
        private string subjectId = string.Empty;
        /// <summary>
        /// Validation text shown under the form; Add clears it at the start of every call.
        /// </summary>
        private string msg = string.Empty;
        /// <summary>
        /// Set to true by Save to open the MessageBox; the box writes false back through
        /// VisibleChanged when closed.
        /// </summary>
        private bool visible;
        /// <summary>
        /// Rows of the table. Add and Remove swap in a new list instead of mutating it, and
        /// GetEntries replaces it with the server's data.
        /// </summary>
        private IEnumerable<Entry> entries = new List<Entry>();
        private string boxMessage = string.Empty;
        /// <summary>
        /// Weight total of entries, recomputed by Add, Remove and GetEntries. Save checks it and
        /// the table's Total row shows it.
        /// </summary>
        private int percent;

        //Getters for subjects and classes inside subjects
        private IEnumerable<ClassResult>? classes;
        /// <summary>
        /// Stays null until OnParametersSetAsync finishes, so the first render shows only the
        /// placeholder options.
        /// </summary>
        private IEnumerable<Exam>? exams;
        private IEnumerable<Work>? classWork;
        /// <summary>
        /// Zero means no exam has been picked, and GetEntries requires a value above zero.
        /// </summary>
        private long examId;

        //Checking usage
        private bool busy;

        /// <summary>
        /// One table row: a work item and its weight in percent.
        /// </summary>
        private class Entry
        {
            public Work Work { get; set; } = null!;
            public int Weight { get; set; }
        }

        /// <summary>
        /// Sequence numbers are fixed literals per source position so Blazor can diff renders. Loop
        /// bodies reuse the same numbers for each item. The left column holds the three selects and
        /// the form, and the right column holds the table or NoData. MessageBox and Busy sit
        /// outside Authenticate.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Authenticate>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<PageTitle>(2);
                page.AddAttribute(3, "ChildContent", (RenderFragment)(pageTitle => pageTitle.AddContent(4, "Exam Papers")));
                page.CloseComponent();
                page.AddMarkupContent(5, "\r\n    ");
                page.AddMarkupContent(6, "<h3>Exam Papers</h3>\r\n    <hr>\r\n    ");

                page.OpenElement(7, "div");
                page.AddAttribute(8, "class", "row");

                page.OpenElement(9, "div");
                page.AddAttribute(10, "class", "col-md-3");
                page.OpenElement(11, "div");

                page.OpenElement(12, "div");
                page.AddAttribute(13, "class", "row p-1");
                page.OpenElement(14, "select");
                page.AddAttribute(15, "class", "form-select");
                page.AddAttribute(16, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, GetSubject));
                page.OpenElement(17, "option");
                // The placeholder has an empty value, so choosing it hands an empty string to
                // GetSubject, which then skips loading.
                page.AddAttribute(18, "value");
                page.AddContent(19, "Select a class");
                page.CloseElement();
                if (classes != null && classes.Any())
                {
                    foreach (var cls in classes)
                    {
                        page.OpenElement(20, "option");
                        page.AddAttribute(21, "value", cls.Id);
                        page.AddContent(22, cls.Name);
                        page.CloseElement();
                    }
                }
                page.CloseElement();
                page.CloseElement();
                page.AddMarkupContent(23, "\r\n                ");

                page.OpenElement(24, "div");
                page.AddAttribute(25, "class", "row p-1");
                page.OpenElement(26, "select");
                page.AddAttribute(27, "class", "form-select");
                page.AddAttribute(28, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, GetExam));
                page.OpenElement(29, "option");
                page.AddAttribute(30, "value");
                page.AddContent(31, "Select an exam");
                page.CloseElement();
                if (exams != null)
                {
                    foreach (var ex in exams)
                    {
                        page.OpenElement(32, "option");
                        page.AddAttribute(33, "value", ex.Id);
                        page.AddContent(34, ex.Description);
                        page.CloseElement();
                    }
                }
                page.CloseElement();
                page.CloseElement();
                page.AddMarkupContent(35, "\r\n                ");

                // No validator component is placed inside this form, so Add does its own checks on
                // submit.
                page.OpenComponent<EditForm>(36);
                page.AddComponentParameter(37, "FormName", "form");
                page.AddComponentParameter(38, "Enhance", true);
                page.AddComponentParameter(39, "Model", currentEntry);
                page.AddComponentParameter(40, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Add));
                page.AddAttribute(41, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenElement(42, "div");
                    form.AddAttribute(43, "class", "row p-1");
                    form.OpenElement(44, "select");
                    form.AddAttribute(45, "class", "form-select");
                    // GetEntry copies the chosen work into currentEntry; the disabled text box
                    // below just echoes its description.
                    form.AddAttribute(46, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, GetEntry));
                    form.OpenElement(47, "option");
                    form.AddAttribute(48, "value");
                    form.AddContent(49, "Select work");
                    form.CloseElement();
                    if (classWork != null && classWork.Any())
                    {
                        foreach (var wk in classWork)
                        {
                            form.OpenElement(50, "option");
                            form.AddAttribute(51, "value", wk.Id);
                            form.AddContent(52, wk.Description);
                            form.CloseElement();
                        }
                    }
                    form.CloseElement();
                    form.CloseElement();
                    form.AddMarkupContent(53, "\r\n                    ");

                    form.OpenElement(54, "div");
                    form.AddAttribute(55, "class", "row p-1");
                    form.OpenElement(56, "input");
                    form.AddAttribute(57, "type", "text");
                    form.AddAttribute(58, "value", currentEntry.Work?.Description);
                    form.AddAttribute(59, "required");
                    form.AddAttribute(60, "class", "form-control");
                    form.AddAttribute(61, "disabled");
                    form.CloseElement();
                    form.CloseElement();
                    form.AddMarkupContent(62, "\r\n                    ");

                    form.OpenElement(63, "div");
                    form.AddAttribute(64, "class", "row p-1");
                    form.OpenElement(65, "input");
                    form.AddAttribute(66, "type", "number");
                    // min and max are browser-side hints only; Add checks just that Weight is
                    // above zero.
                    form.AddAttribute(67, "min", "0");
                    form.AddAttribute(68, "max", "100");
                    form.AddAttribute(69, "class", "form-control");
                    form.AddAttribute(70, "placeholder", "Weight");
                    form.AddAttribute(71, "required");
                    form.AddAttribute(72, "value", BindConverter.FormatValue(currentEntry.Weight, CultureInfo.InvariantCulture));
                    // The binder parses the input with the invariant culture into
                    // currentEntry.Weight, and SetUpdatesAttributeName marks value as updated by
                    // this handler.
                    form.AddAttribute(73, "onchange", EventCallback.Factory.CreateBinder(this, new Action<int>(value => currentEntry.Weight = value), currentEntry.Weight, CultureInfo.InvariantCulture));
                    form.SetUpdatesAttributeName("value");
                    form.CloseElement();
                    form.CloseElement();
                    form.AddMarkupContent(74, "\r\n                    ");

                    form.OpenElement(75, "div");
                    form.AddAttribute(76, "class", "row p-1");
                    form.AddMarkupContent(77, "<input type=\"submit\" value=\"Add to List\" class=\"btn btn-primary\">\r\n                        ");
                    form.OpenElement(78, "p");
                    form.AddAttribute(79, "class", "text-danger");
                    form.AddContent(80, msg);
                    form.CloseElement();
                    form.AddMarkupContent(81, "\r\n                        ");
                    form.AddMarkupContent(82, "<p><a href=\"/exams\">Go back to exams home.</a></p>");
                    form.CloseElement();
                }));
                page.CloseComponent();
                page.CloseElement();
                page.CloseElement();
                page.AddMarkupContent(83, "\r\n        ");

                page.OpenElement(84, "div");
                page.AddAttribute(85, "class", "col-md-9");
                page.AddMarkupContent(86, "<h4>Papers to Save</h4>");
                if (entries != null && entries.Any())
                {
                    page.OpenElement(87, "table");
                    page.AddAttribute(88, "class", "table small table-responsive-md table-striped table-hover");
                    // The header's Possible Mark column comes from each Work, not from the entry.
                    page.AddMarkupContent(89, "<thead class=\"bg-black text-white\"><tr><th>Work Description</th>\r\n                            <th class=\"text-center\">Possible Mark</th>\r\n                            <th class=\"text-center\">Weight <br> (%)</th>\r\n                            <th></th></tr></thead>\r\n                    ");
                    page.OpenElement(90, "tbody");
                    foreach (var itm in entries)
                    {
                        page.OpenElement(91, "tr");
                        page.OpenElement(92, "td");
                        page.AddContent(93, itm.Work.Description);
                        page.CloseElement();
                        page.AddMarkupContent(94, "\r\n                                ");
                        page.OpenElement(95, "td");
                        page.AddAttribute(96, "class", "text-center");
                        page.AddContent(97, itm.Work.PossibleMark);
                        page.CloseElement();
                        page.AddMarkupContent(98, "\r\n                                ");
                        page.OpenElement(99, "td");
                        page.AddAttribute(100, "class", "text-center");
                        page.AddContent(101, itm.Weight);
                        page.CloseElement();
                        page.AddMarkupContent(102, "\r\n                                ");
                        page.OpenElement(103, "td");
                        page.AddAttribute(104, "class", "text-end");
                        page.OpenElement(105, "button");
                        page.AddAttribute(106, "class", "btn btn-danger btn-sm");
                        // The lambda captures this row's Entry instance, which Remove later finds
                        // by reference.
                        page.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remove(itm)));
                        page.AddMarkupContent(108, "<span class=\"oi oi-trash\"></span>");
                        page.CloseElement();
                        page.CloseElement();
                        page.CloseElement();
                    }
                    // Total row shows the stored percent rather than summing here, so it depends
                    // on every edit path updating percent.
                    page.OpenElement(109, "tr");
                    page.AddAttribute(110, "class", "fw-bold");
                    page.AddMarkupContent(111, "<td>Total</td>\r\n                            ");
                    page.AddMarkupContent(112, "<td>&nbsp;</td>\r\n                            ");
                    page.OpenElement(113, "td");
                    page.AddAttribute(114, "class", "text-center");
                    page.AddContent(115, percent);
                    page.CloseElement();
                    page.AddMarkupContent(116, "\r\n                            <td></td>");
                    page.CloseElement();
                    page.CloseElement();
                    page.AddMarkupContent(117, "\r\n                    ");
                    page.OpenElement(118, "tfoot");
                    page.OpenElement(119, "tr");
                    page.AddAttribute(120, "class", "bg-dark");
                    // This hint is enforced only in Save, which also accepts a total of zero.
                    page.AddMarkupContent(121, "<td colspan=\"2\" class=\"text-info\">\r\n                                The weights should add up to 100%.\r\n                            </td>\r\n                            ");
                    page.OpenElement(122, "td");
                    page.AddAttribute(123, "colspan", "2");
                    page.AddAttribute(124, "class", "text-end");
                    page.OpenElement(125, "button");
                    page.AddAttribute(126, "class", "btn btn-success");
                    page.AddAttribute(127, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Save()));
                    page.AddMarkupContent(128, "\r\n                                    Save\r\n                                ");
                    page.CloseElement();
                    page.CloseElement();
                    page.CloseElement();
                    page.CloseElement();
                    page.CloseElement();
                }
                else
                {
                    // Shown whenever entries is empty, which also hides the Save button.
                    page.OpenComponent<NoData>(129);
                    page.AddComponentParameter(130, "DetailData", "exam papers");
                    page.CloseComponent();
                }
                page.CloseElement();
                page.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(131, "\r\n");

            // MessageBox is outside Authenticate so it can open over the page after Save.
            builder.OpenComponent<MessageBox>(132);
            builder.AddComponentParameter(133, "Type", type);
            builder.AddComponentParameter(134, "Title", title);
            builder.AddComponentParameter(135, "Visible", visible);
            builder.AddComponentParameter(136, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => visible = value));
            builder.AddAttribute(137, "ChildContent", (RenderFragment)(box =>
            {
                box.OpenElement(138, "p");
                box.AddContent(139, boxMessage);
                box.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(140, "\r\n");

            builder.OpenComponent<Busy>(141);
            builder.AddComponentParameter(142, "Visible", busy);
            builder.CloseComponent();
        }

        /// <summary>
        /// Work Id values are strings, matched against the option value. Choosing "Select work"
        /// gives an empty id that matches nothing, so Work becomes null and Add reports "Select a
        /// work to add."
        /// </summary>
        private void GetEntry(ChangeEventArgs e)
        {
            var workId = e?.Value?.ToString();
            if (workId is not null)
            {
                currentEntry.Work = classWork?.Where(x => x.Id == workId).FirstOrDefault()!;
            }
        }

        /// <summary>
        /// Runs on every parameter set and reloads both dropdown lists one after the other.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            exams = await xam.GetWipExamsAsync();
            classes = await subj.GetClassesByTeacherAsync(State.Id, false);
        }

        /// <summary>
        /// Checks run in order: a work must be chosen, the weight must exceed zero, and the work
        /// must not already be listed (compared by Work Id). Example: rows of 40 and 30 plus a new
        /// weight of 30 give percent 40+30+30 = 100.
        /// </summary>
        private void Add()
        {
            msg = "";
            if (currentEntry.Work is null)
            {
                msg = "Select a work to add.";
            }
            else if (currentEntry.Weight > 0)
            {
                if (!entries.Where(x => x.Work?.Id == currentEntry.Work?.Id).Any())
                {
                    percent = entries.Select(itm => itm.Weight).Sum();
                    percent += currentEntry.Weight;
                    var list = entries.ToList();
                    // The JSON round trip stores an independent copy, so later edits through the
                    // form, which stays bound to currentEntry, do not change the row already
                    // listed. Only a non-null result is added.
                    if (System.Text.Json.JsonSerializer.Deserialize<Entry>(System.Text.Json.JsonSerializer.Serialize(currentEntry)) is Entry entry)
                    {
                        list.Add(entry);
                    }
                    entries = list;
                }
                else
                {
                    msg = "The work is already added on the list.";
                }
            }
            else
            {
                msg="The weight should be greater than 0";
            }
            // Re-renders so the message or the new row shows at once.
            StateHasChanged();
        }

        /// <summary>
        /// Entry does not override Equals, so List.Remove drops the exact instance captured by the
        /// clicked row's button. The total is then summed again from what remains.
        /// </summary>
        private void Remove(Entry entry)
        {
            var list = entries.ToList();
            list.Remove(entry);
            entries = list;
            percent = list.Sum(x => x.Weight);
            StateHasChanged();
        }

        /// <summary>
        /// Accepts only a total of exactly 100 or 0. For example, rows of 60 and 30 give 90, so
        /// nothing is posted and a failure message is shown. Otherwise every entry is posted with
        /// the current examId in one AddAsync call.
        /// </summary>
        private async void Save()
        {
            if(percent == 100||percent == 0)
            {
                List<ExamTestPost> posts = new List<ExamTestPost>();
                foreach (var itm in entries)
                {
                    posts.Add(new ExamTestPost { ExamId = examId, WorkId = itm.Work.Id, Weight = itm.Weight });
                }
                // The MessageBox reports success or failure from result.IsSuccess alone.
                var result = await tst.AddAsync(posts);
                if (result.IsSuccess)
                {
                    type = MessageBox.MessageType.Success;
                    boxMessage = "All papers have been saved successfully.";
                    title = "Success";
                }
                else
                {
                    type = MessageBox.MessageType.Failure;
                    boxMessage = "Papers failed to get saved.";
                    title = "Failure";
                }
            }
            else
            {
                boxMessage = "The weights should add up to 100%, or they should be zero.";
                type = MessageBox.MessageType.Failure;
                title = "Failure";
            }
            // Reached on every branch, so each Save attempt opens the MessageBox.
            visible = true;
            StateHasChanged();
        }

        /// <summary>
        /// Option values come from exam Ids, so long.Parse receives numeric text; the empty
        /// placeholder is skipped. examId is updated even when GetExamAsync returns null, and
        /// GetEntries then tries to load papers for the new pair.
        /// </summary>
        private async void GetExam(ChangeEventArgs e) 
        { 
            string? id=e?.Value?.ToString();
            if (!string.IsNullOrEmpty(id))
            {
                var nId = long.Parse(id);
                var result = await xam.GetExamAsync(nId);
                if (result != null)
                {
                    exam = result;
                }
                examId = nId;
                await GetEntries();
            }
        }


        /// <summary>
        /// A non-null value replaces subjectId. An empty value clears it, so the GetEntries call at
        /// the end leaves the current rows as they are. busy is raised and lowered around the fetch
        /// with a render after each change, so the overlay shows during the wait.
        /// </summary>
        private async Task GetSubject(ChangeEventArgs e)
        {
            if (e is not null)
            {
                if (e?.Value is not null)
                {
                    subjectId = e?.Value?.ToString()!;
                    if (!string.IsNullOrEmpty(subjectId))
                    {
                        busy = true;
                        StateHasChanged();
                        classWork = await work.GetWorkByClassAsync(subjectId);
                        // Keeps only exam-type work, newest Date first, capped at 10 items. A
                        // class with 15 exam works therefore lists its 10 latest.
                        classWork = classWork?.Where(x => x.Type == AlrivelSchooling.Models.Enums.WorkType.Exam).OrderByDescending(x => x.Date).Take(10);
                        busy = false;
                        StateHasChanged();
                    }
                }
            }
            await GetEntries();
        }

        /// <summary>
        /// Runs only once a class and an exam are both chosen. It replaces entries with the stored
        /// papers and recomputes percent, so unsaved rows are dropped whenever either selection
        /// changes. A null response leaves entries and percent unchanged.
        /// </summary>
        private async Task GetEntries()
        {
            if (!string.IsNullOrEmpty(subjectId) && examId > 0)
            {
                var work = await tst.GetWorkAsync(subjectId, examId);
                if (work is not null)
                {
                    // Each stored item's Test becomes the row's Work, keeping its saved Weight.
                    var result = work.Select(x => new Entry { Work = x.Test, Weight = x.Weight }).ToList();
                    entries = result;
                    percent=result.Sum(x=>x.Weight);
                }
            }
            StateHasChanged();
        }
    }
}
