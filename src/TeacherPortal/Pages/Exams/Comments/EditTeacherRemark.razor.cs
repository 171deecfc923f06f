/*
 * Loads one existing exam comment by Id into an editable post object, together with the
 * work-in-progress exams and the student's behaviour notes for that comment's exam, and sends
 * edits back through the comment client. Loading happens in OnParametersSetAsync. Save posts the
 * current note and then reports the outcome through msg and the visible flag.
 */
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;
using Microsoft.AspNetCore.Components;
using MercuryClient.Repos;

namespace TeacherPortal.Pages.Exams.Comments
{
    public partial class EditTeacherRemark
    {
        IEnumerable<Exam>? exams;
        ExamCommentPost note = new();
        Student learner = new();
        bool visible = false;
        string msg = String.Empty;
        [Parameter]
        public long Id { get; set; }
        [Parameter]
        public bool Visible { get; set; }
        IEnumerable<BehaviourNoteResult>? behaviourNotes;
        [Inject]
        ClientNote behaviour { get; set; } = default!;
        [Inject]
        ClientExamComment com { get; set; } = default!;
        [Inject]
        ClientExam xam { get; set; } = default!;
        [Inject]
        ClientStudent std { get; set; } = default!;

        /// <summary>
        /// Runs each time parameters are set, so a new Id refetches the exams, the comment and the
        /// notes. If the comment lookup returns null, note, learner and behaviourNotes keep their
        /// previous values.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            exams = await xam.GetWipExamsAsync();
            var exr = await com.GetExamCommentAsync(Id);
            if (exr is not null)
            {
                note = new()
                {
                    ExamId = exr.ExamId,
                    Id = exr.Id,
                    Comment = exr.Comment,
                    StudentId = exr.StudentId
                };
                learner = exr.Student;
                // Notes are looked up for the comment's own student and exam, read from the
                // returned comment rather than from any user selection.
                behaviourNotes = await behaviour.GetStudentNotesAsync(exr.Student.Id, exr.Exam.Id);
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it. The catch is what keeps a failed
        /// EditAsync call from escaping and instead turns it into msg text.
        /// </summary>
        async void Save()
        {
            try
            {
                var res = await com.EditAsync(note);
                if (res.IsSuccess)
                {
                    note = new ExamCommentPost()
                    {
                        Id = note.Id,
                        Comment = note.Comment,
                        StudentId = note.StudentId,
                        ExamId = note.ExamId
                    };
                    msg = String.Empty;
                    visible = true;
                }
                else
                {
                    msg = res.Message;
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            // The save finishes after the triggering event's own render, so msg or visible only
            // show up after this explicit refresh.
            StateHasChanged();
        }
    }
}
