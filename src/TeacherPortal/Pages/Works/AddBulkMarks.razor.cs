/*
 * Loads and saves one work's marks for the students in its class, with the work chosen by the
 * WorkId route value. Each time parameters are set, it fetches the students still lacking a mark,
 * then the work and its class, and sorts the rows by student name for the render code to bind to
 * editors. AddAll turns each row that has a mark into a MarkPost and sends them all in one bulk
 * call. It then shows the result in a message box and waits for the box to close, and on success
 * it moves to the work's marks page.
 */
using AlrivelComponents.Components;

using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

using MercuryClient.Repos;

using Microsoft.AspNetCore.Components;

namespace TeacherPortal.Pages.Works;

public partial class AddBulkMarks : ComponentBase
{
    [Parameter] public string WorkId { get; set; }

    [Inject] private NavigationManager mgr { get; set; }

    [Inject] private ClientStudent student { get; set; }

    [Inject] private ClientWork work { get; set; }

    [Inject] private ClientClass subject { get; set; }

    [Inject] private ClientMark mark { get; set; }

    /// <summary>
    /// Holds one row per student on the page; each row's BulkMark holds the values the editor
    /// changes and AddAll reads.
    /// </summary>
    private List<LocalBulkMark> marks = [];
    private Work currentWork = new();
    private WorkResult workResult = new();

    /// <summary>
    /// Starts with empty Form and Subject objects so that values read before the class loads are
    /// not null.
    /// </summary>
    private ClassResult klass = new()
    {
        Form = new(){Description = ""},
        Subject = new(){Name = ""}
    };

    /// <summary>
    /// Starts true so the Busy overlay covers the first load until OnParametersSetAsync finishes.
    /// </summary>
    private bool busy = true;

    protected override async Task OnParametersSetAsync()
    {
        // A null result leaves marks empty and skips loading the work, so the header keeps its
        // defaults and the page shows the empty notice.
        var students = await mark.GetStudentsWithoutMarksAsync(WorkId);
        if (students != null)
        {
            marks = students;
            var res = await work.GetWorkAsync(WorkId);
            if (res != null)
            {
                // klass takes whatever the class lookup returns, which can be null; AddAll checks
                // for that before saving.
                klass = await subject.GetClassAsync(res.ClassId);
                currentWork = res;
            }

            // Copies the rows into a new list sorted by FullName, so rows named B then A become A
            // then B.
            marks = [..marks.OrderBy(x => x.Student.FullName)];

        }

        busy = false;
    }

    private MessageBox.MessageType type;
    private bool msgVisible;
    private string msg;

    private async Task GetMarks()
    {
        busy = true;
        StateHasChanged();

        var res = await work.GetWorkAsync(WorkId);
        if (res != null)
        {
            klass = await subject.GetClassAsync(res.ClassId);
            currentWork = res;

            var students = await student.GetStudentsByClassAsync(res.ClassId);
            var l = students
                .Where(x => x.IsActive)
                .OrderBy(x => x.FullName)
                .DistinctBy(x => x.Id)
                .ToList();

            var m = await mark.GetMarksAsync(currentWork.Id);
            if (l != null)
            {
                foreach (var x in l)
                {
                    var y = m.FirstOrDefault(y => y.StudentId == x.Id);
                    if (y == null)
                    {
                        var mk = new BulkMark
                        {
                            StudentId = x.Id,
                            WorkId = res.Id,
                            Mark = y?.Score,
                            Comment = y?.Comment,
                            MarkId = y?.Id ?? 0
                        };
                        LocalBulkMark bk = new LocalBulkMark
                        {
                            Student = x,
                            BulkMark = mk,
                            Work = currentWork
                        };
                        marks.Add(bk);
                    }
                }
            }
        }

        marks = [..marks.OrderBy(x => x.Student.FullName)];

        busy = false;
        StateHasChanged();
    }

    /// <summary>
    /// Runs from the form's valid-submit callback.
    /// </summary>
    private async void AddAll()
    {
        if (klass != null)
        {
            busy = true;
            StateHasChanged();
            // Rows whose Mark is null are dropped, so students left blank are not posted; every
            // row kept has a value, so the fallback to 0 for Score never applies.
            var all = marks
                .Where(x => x.BulkMark.Mark.HasValue)
                .Select(x => new MarkPost
                {
                    Comment = x.BulkMark.Comment,
                    Score = x.BulkMark.Mark ?? 0,
                    StudentId = x.Student.Id,
                    WorkId = x.BulkMark.WorkId
                })
                .ToList();

            // Any exception from the bulk call becomes an error message rather than leaving the
            // handler.
            try
            {
                var res = await mark.AddBulkAsync(new AlrivelSchooling.Dtos.WorkMarks{Posts = all});

                if (res.IsSuccess)
                {
                    type = MessageBox.MessageType.Success;
                    msg = "Marks successfully added.";

                }
                else
                {
                    type = MessageBox.MessageType.Warning;
                    msg = res.Message;
                }
            }
            catch (Exception ex)
            {
                type = MessageBox.MessageType.Error;
                msg = ex.Message;
            }

            busy = false;
            msgVisible = true;
            StateHasChanged();

            // Checks every millisecond until the message box's two-way binding sets msgVisible to
            // false, so the navigation below waits for the user to close the box.
            while (msgVisible)
            {
                await Task.Delay(1);
            }

            // Only success moves on to the marks page; after a warning or an error the user stays
            // here and can submit again.
            if (type == MessageBox.MessageType.Success)
                mgr.NavigateTo($"/marks/{currentWork.Id}");
        }
        else
        {
            // klass is null only when the class lookup returned nothing, so saving is skipped and
            // an error is shown.
            type = MessageBox.MessageType.Error;
            msg = "One or more values couldn't be fetched.";
            msgVisible = true;
            StateHasChanged();
        }

    }
}
