/*
 * Blazor page that loads a consultation declaration from the route id, along with its class and
 * the counts already entered. It then lists each student in that class who has no count yet, each
 * with an editable post that starts at zero. GetCounts runs whenever parameters are set and
 * rebuilds the item list. BuildRenderTree shows class, exam and possible count read-only, then
 * either a form with one scaffolded editor per item or an info notice. On valid submit, AddAll
 * sends all pending posts in one bulk call, shows the result in a message box, waits for it to
 * close and navigates to the counts list.
 */
using AlrivelComponents.Components;
using AlrivelComponents.Scaffolding;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;
using MercuryClient.Repos;
namespace TeacherPortal.Pages.Consultations;
[Route("/consultations/bulk-consultation-counts/{id:long}")]
public class BulkConsultationCounts : ComponentBase
{
    [Parameter]
    public long Id {get;set;}

    /// <summary>
    /// Rebuilt on every GetCounts call and holds only students without an existing count; whether
    /// it is empty decides between the form and the notice.
    /// </summary>
    private List<Item> items = new();
    private ConsultationCountPost post = new();
    /// <summary>
    /// Passed as IgnoredProperties to every scaffolded editor; these are the key and link members
    /// that GetCounts fills in itself.
    /// </summary>
    private List<string> ignored = new()
    {
        "Id", "Student", "Declaration", "StudentId", "DeclarationId"
    };
    private MessageBox.MessageType type;
    private bool msgVisible;
    private string? msg;

    private bool busy;
    /// <summary>
    /// Null until the first load finishes, so the render uses decl?. and shows blank exam and
    /// possible fields on the first pass.
    /// </summary>
    private ConsultationDeclarationResult decl;
    /// <summary>
    /// Starts as a placeholder with empty nested Form and Subject so it is non-null before
    /// GetCounts replaces it; AddAll only submits while it is non-null.
    /// </summary>
    private ClassResult klass = new ClassResult
    {
        Form = new() { Description = "" },
        Subject = new() { Name = "" }
    };

    [Inject] NavigationManager mgr {get;set;}
    [Inject] ClientStudent student {get;set;}
    [Inject] ClientConsultationDeclaration declRepo {get;set;}
    [Inject] ClientClass subject {get;set;}
    [Inject] ClientConsultationCount count {get;set;}

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, "Add Consultation Counts");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n");
        builder.AddMarkupContent(4, "<h3>Consultation Counts</h3>\r\n<hr>\r\n");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "row");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col-md-4");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "form-floating");
        builder.OpenElement(11, "input");
        builder.AddAttribute(12, "type", "text");
        builder.AddAttribute(13, "class", "form-control");
        builder.AddAttribute(14, "id", "class");
        builder.AddAttribute(15, "value", klass?.Name);
        builder.AddAttribute(16, "disabled", true);
        builder.CloseElement();
        builder.AddMarkupContent(17, "<label>Class</label>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "col-md-4");
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "form-floating");
        builder.OpenElement(22, "input");
        builder.AddAttribute(23, "type", "text");
        builder.AddAttribute(24, "class", "form-control disabled");
        builder.AddAttribute(25, "id", "class");
        builder.AddAttribute(26, "value", decl?.Exam.Description);
        builder.AddAttribute(27, "disabled", true);
        builder.CloseElement();
        builder.AddMarkupContent(28, "<label>Exam</label>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "col-md-4");
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "form-floating");
        builder.OpenElement(33, "input");
        builder.AddAttribute(34, "type", "text");
        builder.AddAttribute(35, "class", "form-control disabled");
        builder.AddAttribute(36, "id", "class");
        builder.AddAttribute(37, "value", decl?.Possible);
        builder.AddAttribute(38, "disabled", true);
        builder.CloseElement();
        builder.AddMarkupContent(39, "<label>Possible No. of Counts</label>");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        // Empty when the declaration isn't found, the class has no students, or every student
        // already has an entered count.
        if(items.Any())
        {
            builder.OpenComponent<EditForm>(40);
            builder.AddComponentParameter(41, "FormName", "form");
            builder.AddComponentParameter(42, "Enhance", true);
            builder.AddComponentParameter(43, "Model", post);
            // AddAll runs only after the EditForm's validation passes for the bound model.
            builder.AddComponentParameter(44, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, AddAll));
            builder.AddAttribute(45, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.AddMarkupContent(46, "<div class=\"text-center m-1\"><button type=\"submit\" class=\"btn btn-primary\">\r\n                Save\r\n            </button></div>");
                // One row per pending student; each lambda below captures its own x, so an edit
                // writes back to that item alone.
                foreach(var x in items)
                {
                    form.OpenElement(47, "div");
                    form.AddAttribute(48, "class", "row g-2 rounded bg-light m-1 p-1");

                    form.OpenElement(49, "div");
                    form.AddAttribute(50, "class", "col-md-6 fw-bold");
                    form.OpenElement(51, "div");
                    form.AddAttribute(52, "class", "report-entry");
                    form.AddContent(53, x.Student.FullName);
                    form.CloseElement();
                    form.CloseElement();

                    form.OpenElement(54, "div");
                    form.AddAttribute(55, "class", "col-md-6");
                    form.OpenComponent<Scaffolder<ConsultationCountPost>>(56);
                    form.AddComponentParameter(57, "IgnoredProperties", ignored);
                    form.AddComponentParameter(58, "InputValue", x.Count);
                    // Replaces the item's post with whatever the editor reports; AddAll later
                    // collects these replaced objects.
                    form.AddComponentParameter(59, "InputValueChanged", EventCallback.Factory.Create<ConsultationCountPost>(this, value => x.Count = value));
                    form.CloseComponent();
                    form.CloseElement();

                    form.CloseElement();
                }
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.AddMarkupContent(60, "<div class=\"alert alert-info text-center m-1\"><p>No students found, or all counts were entered.</p></div>");
        }

        builder.OpenComponent<MessageBox>(61);
        builder.AddComponentParameter(62, "Title", "Consultation Counts");
        builder.AddComponentParameter(63, "Type", type);
        builder.AddComponentParameter(64, "Visible", msgVisible);
        // Keeps msgVisible in step when the box is closed; AddAll's wait loop ends only once this
        // sets it to false.
        builder.AddComponentParameter(65, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => msgVisible = value));
        builder.AddAttribute(66, "ChildContent", (RenderFragment)(box =>
        {
            box.OpenElement(67, "p");
            box.AddContent(68, msg);
            box.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(69, "\r\n");

        builder.OpenComponent<Busy>(70);
        builder.AddComponentParameter(71, "Visible", busy);
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs again whenever the route id changes, so the list is reloaded for each declaration.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await GetCounts();
    }

    private async Task GetCounts()
    {
        // The overlay is shown and rendered before the awaited repository calls, so it stays up
        // for the whole load.
        busy = true;
        StateHasChanged();
        items = new ();
        
        decl = await declRepo.GetDeclarationAsync(Id);

        if(decl is not null)
        {
            klass = await subject.GetClassAsync(decl.Class.Id);
            // Counts already stored for this declaration; used below to leave out students who
            // already have one.
            var entered = await count.GetAllAsync(Id);

            var students = await student.GetStudentsByClassAsync(decl.Class.Id);
            if(students is not null)
            {
                foreach(var x in students)
                {
                    // Matches on StudentId; for class students 1, 2 and 3 with a count entered
                    // only for 2, items ends up holding 1 and 3.
                    var exists = entered.Where(c => c.StudentId == x.Id).FirstOrDefault();
                    if(exists is null)
                    {
                        // Each new post is tied to the route declaration id and the student, with
                        // Actual starting at 0 until the editor changes it.
                        ConsultationCountPost newPost = new()
                        {
                            DeclarationId = this.Id,
                            StudentId = x.Id,
                            Actual = 0
                        };
                        items.Add(new()
                        {
                            Student = x,
                            Count = newPost
                        });
                    }
                }
            }
        }
           

        busy = false;
        StateHasChanged();
    }

    /// <summary>
    /// Gathers every item's current Count into one list and sends it in a single AddBulkAsync call;
    /// on failure the repository's message is shown instead of the success text.
    /// </summary>
    private async void AddAll()
    {
        if(klass is not null)
        {
            busy = true;
            StateHasChanged();
            List<ConsultationCountPost> list = new();
            
            foreach(var x in items)
            {
                list.Add(x.Count);
            }
            // Items left at their initial zero are sent too, since every pending student is
            // included.
            var op = await count.AddBulkAsync(list);
            if(op.IsSuccess)
            {
                type = MessageBox.MessageType.Success;
                msg = "Consultation counts successfully added.";
            }
            else 
            {
                type = MessageBox.MessageType.Error;
                msg = op.Message;
            }
            // Busy is cleared and the box shown in the same render, so the user sees the outcome
            // before leaving the page.
            busy = false;
            msgVisible = true;
            StateHasChanged();
            
            // Polls every millisecond until the message box is closed, so navigation happens only
            // after the user dismisses it, whether the save succeeded or failed.
            while(msgVisible)
            {
                await Task.Delay(1);
            }
            // Client-side navigation without a forced reload and without replacing the history
            // entry.
            mgr.NavigateTo($"/consultations/consultation-counts", false, false);
        }
        else 
        {
            // Reached when GetClassAsync returned null; the box is shown but the page stays, with
            // no save and no navigation.
            type = MessageBox.MessageType.Warning;
            msg = "One or more values couldn't be fetched.";
            msgVisible = true;
            StateHasChanged();
        }        
    }

    /// <summary>
    /// Pairs a student with the post that the row's editor edits and AddAll submits.
    /// </summary>
    private class Item 
    {
        public StudentDto Student {get;set;}
        public ConsultationCountPost Count {get;set;}
    }
}
