/*
 * Loads a meeting by Id and the current teacher's classes whenever parameters are set, and copies
 * the meeting's fields into an editable MeetingPost. Save merges the separately edited date and
 * time into StartTime, sends the edit, and then shows either an error message or the visible flag.
 */
using AlrivelComponents.Components;
using Microsoft.AspNetCore.Components;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.ResultDtos;

namespace TeacherPortal.Pages.Meetings
{
    public partial class EditMeeting
    {
        [Inject] AlrivelSchooling.Dtos.State State { get; set; }
        [Inject] MercuryClient.Repos.ClientMeeting meeting { get; set; }
        [Inject] MercuryClient.Repos.ClientClass klass { get; set; }
        [Parameter] public bool Visible { get; set; }
        [Parameter] public long Id { get; set; }
        private MeetingPost editMeeting = new();
        DateTime date = DateTime.Today;
        DateTime time = DateTime.Now;
        string msg=string.Empty;
        /// <summary>
        /// This reruns on each parameter change. If no meeting comes back, editMeeting keeps its
        /// previous values.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            classes = await klass.GetClassesByTeacherAsync(State.Id, false);
            var data = await meeting.GetMeetingAsync(Id);
            if (data != null)
            {
                date = data.StartTime.Date;
                time = data.StartTime;
                editMeeting = new MeetingPost
                {
                    Duration = data.Duration,
                    Id = data.Id,
                    Link = data.Link,
                    SecretCode = data.SecretCode,
                    StartTime = data.StartTime,
                    ClassId = data.ClassId,
                    Topic = data.Topic,
                    Type = data.Type,
                };
            }
        }
        private async void Save()
        {
            DateTime dateonly = date.Date;
            TimeSpan timepart = time.TimeOfDay;
            // The date is taken from date and the clock time from time. For example, a picked day
            // at midnight plus 14:30 gives 14:30 on that day.
            editMeeting.StartTime = dateonly + timepart;
            bool pass = (await meeting.EditAsync(editMeeting)).IsSuccess;
            if (pass) { msg = string.Empty; visible = true; } else { msg = "Failed to edit the meeting."; }
            // An async void handler is not awaited, so the component must be told to re-render
            // after the edit finishes.
            StateHasChanged();
        }
        bool visible;
        IEnumerable<ClassResult> classes;
    }
}
