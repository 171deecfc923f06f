/*
 * Backs a Blazor page that shows a class register: it loads the forms the user may choose, the
 * days, the chosen form's students and their register entries between an opening and closing date.
 * OnParametersSetAsync takes classId from the route and calls GetRegisters, which refetches
 * students only when the list is null, then loads registers and the days inside the date range.
 * Delete and OpenAdd each poll a flag until a popup closes, then refresh through GetRegisters.
 */
using AlrivelComponents.Components;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MercuryClient.Repos;

namespace TeacherPortal.Pages.Registers
{
    [Route("/class-register")]
    [Route("/class-register/{ClassId}")]
    public partial class ViewRegister
    {
        [Inject] AlrivelSchooling.Dtos.State State { get; set; }
        [Inject] ClientDay day { get; set; }
        [Inject] ClientStudent student { get; set; }
        [Inject] ClientForm form { get; set; }
        [Inject] ClientRegister reg { get; set; }

        DateTime openingDate = DateTime.Now;
        DateTime closingDate = DateTime.Now;
        RegisterPost register = new();
        IEnumerable<StudentDto> students;
        IEnumerable<AlrivelSchooling.Models.Form> classForms;
        IEnumerable<AlrivelSchooling.Models.Day> days;
        IEnumerable<AlrivelSchooling.Models.Day> selectDays;
        IEnumerable<RegisterResult> registers;
        bool visible = false;
        bool busy = false;
        InteractionBox.ResponseType responseType = InteractionBox.ResponseType.None;
        bool addVisible;

        [Parameter]
        public string ClassId { get; set; }
        string classId;

        /// <summary>
        /// Opens the confirmation box by setting visible, then polls every millisecond until
        /// something else clears visible; only an OK response deletes the entry, and only a
        /// successful delete reloads the registers.
        /// </summary>
        private async void Delete(long id)
        {
            responseType = InteractionBox.ResponseType.None;
            visible = true;
            while (visible) { await Task.Delay(1); }
            if (responseType == InteractionBox.ResponseType.OK)
            {
                var result = await reg.DeleteAsync(id);
                if (result.IsSuccess)
                {
                    await GetRegisters();

                }
            }
        }
        protected override async Task OnParametersSetAsync()
        {
            // Admins get every form, cast to Form; other users get only the forms returned for
            // their own Id. Both lists are then filtered to active forms and sorted by name.
            if (State.IsAdmin) classForms = (await form.GetAllAsync())?.Select(x => (Form)x);
            else classForms = await form.GetLocalFormsAsync(State.Id);
            classForms =  classForms?.Where(x => x.IsActive).OrderBy(x => x.Name);
            days = await day.GetAllAsync(false);
            classId = ClassId;
            // Clearing students forces GetRegisters to fetch them again for the route's class.
            students = null;
            await GetRegisters();
        }
        /// <summary>
        /// Returns (null, 0) when registers are not loaded or no entry matches. Because
        /// RegDate.Date is compared to date exactly, a date that carries a time of day never
        /// matches.
        /// </summary>
        private (AlrivelSchooling.Models.Enums.State? state, long Id) GetState(string studentId, DateTime date)
        {
            if (registers == null) return (null, 0);
            var register = registers.Where(x => x.Day.RegDate.Date == date && x.StudentId == studentId).FirstOrDefault();
            if (register == null) return (null, 0);
            return (register.State, register.Id);
        }
        async Task GetRegisters()
        {

            if (classId != null)
            {
                // Students are fetched here only when null, so callers that set or clear the list
                // decide when it refreshes.
                if (students == null) students = await student.GetStudentsByFormAsync(classId);
                registers = await reg.GetRegistersAsync(classId, openingDate, closingDate);
                // Only the date parts are compared, so both ends are inclusive; with both dates
                // set to today, only today's days remain.
                selectDays = days?.Where(x => x.RegDate.Date >= openingDate.Date && x.RegDate.Date <= closingDate.Date).ToList();
            }
            StateHasChanged();
        }
        async Task ClassChanged(ChangeEventArgs e)
        {

            if (e.Value != null && !string.IsNullOrEmpty(e.Value.ToString()))
            {
                if (e.Value.ToString() is string id)
                {
                    // busy is set and rendered before the student fetch; registers are not
                    // reloaded for the new class here.
                    busy = true;
                    classId = id;
                    StateHasChanged();
                    students = await student.GetStudentsByFormAsync(id);
                    busy = false;
                }
            }
            StateHasChanged();
        }
        async void OpenAdd()
        {
            addVisible = true;
            StateHasChanged();
            // The popup is tracked by this name in the shared State.VisiblePops, and the loop
            // waits until that name is removed before refreshing the registers and hiding the add
            // view.
            State.VisiblePops.Add("Mark Register");
            while(State.VisiblePops.Contains("Mark Register"))
            { await Task.Delay(1); }
            await GetRegisters();
            addVisible = false;
            StateHasChanged();
        }
    }
}
