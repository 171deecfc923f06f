/*
 * Code-behind for the root page of the teacher portal. Each time parameters are set, it sends
 * logged-out users to the login page; otherwise it loads today's time register, the dashboard data
 * and the link data, then works out whether today's register is marked. Consultations and absent
 * students are cached on the shared injected State, so later loads reuse them until a refresh or
 * logout clears them. The handlers refresh data, log out, or show the add-work popup and wait
 * until its name leaves State.VisiblePops.
 */
using AlrivelComponents.Components;

using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.Models;
using AlrivelSchooling.ResultDtos;
using AlrivelSchooling.Timesheet.Models;
using AlrivelSchooling.Timetable.Models;

using MercuryClient.Repos;

using Microsoft.AspNetCore.Components;

using System.Text.Json;
using TeacherPortal.Pages.Works;

namespace TeacherPortal.Pages.HomePages;

[Route("/")]
public partial class Index : ComponentBase
{
    #region Injections
    [Inject] private ClientTimesheet sheet { get; set; }
    [Inject] private ClientTimetable table { get; set; }
    [Inject] private AlrivelSchooling.Dtos.State State { get; set; }
    [Inject] private ClientAssessment assessment { get; set; }
    [Inject] private ClientTeacher tr { get; set; }
    [Inject] private ClientWork work { get; set; }
    [Inject] private ClientForm form { get; set; }
    [Inject] private ClientRegister reg { get; set; }
    [Inject] private ClientDay day { get; set; }
    [Inject] private ClientConsultation conso { get; set; }
    [Inject] private ClientClass klass { get; set; }
    [Inject] private ClientNews newz { get; set; }
    [Inject] private NavigationManager mgr { get; set; }
    #endregion
    #region Properties
    /// <summary>
    /// Busy flags let the markup show loading states for each panel separately while its data is
    /// awaited.
    /// </summary>
    private bool dashBusy = false;
    private bool linkBusy = false;
    private bool isMarked = false;
    private IEnumerable<ConsultationResult>? consultations = null;
    private IEnumerable<NewsDto>? news = null;
    private IEnumerable<ClassResult>? classes = null;
    private IEnumerable<Form>? forms = null;
    private IEnumerable<StudentDto>? absents = null;
    private double? score;
    private TimeRegister? register;
    private bool addTestVisible = false;
    private readonly List<string> msgs = new();
    #endregion
    protected override async Task OnParametersSetAsync()
    {
        // NavigateTo does not stop this method, so the second check below is what keeps a
        // logged-out user from triggering data loads.
        if (!State.IsUserLoggedIn)
            mgr.NavigateTo("/login", false, false);
        if (State.IsUserLoggedIn)
        {
            // Check if teacher id is the same as password.
            if (State.Id.ToUpper() == State.Teacher.Password?.ToUpper())
            {
                msgs.Add("You need to change your password so that it is different from your teacher ID. Imagine knowing your teacher ID and then correctly guessing your password, and hence gain access to your account. Change your password in your profile page.");
            }
            // Case for staff data.
            register = await sheet.GetRegisterTodayAsync(State.Id);
            await GetDashData();
            await GetLinkData();
            // A value cached on State wins; the register service is only asked when State has
            // none.
            if (State.IsRegisterMarked == null)
                isMarked = await reg.IsTodayMarkedAsync(State.Id);
            else
                isMarked = State.IsRegisterMarked.Value;
        }
    }
    private async Task GetLinkData()    // link data
    {
        linkBusy = true;
        // Rendering here, before any await, makes the busy indicator visible while the two lookups
        // run.
        StateHasChanged();
        classes = await klass.GetClassesByTeacherAsync(State.Id, false);
        forms = await form.GetLocalFormsAsync(State.Id);
        linkBusy = false;
        StateHasChanged();
    }
    private async Task GetDashData()    // dash data
    {
        dashBusy = true;
        StateHasChanged();
        news = await newz.GetTopFourAsync();
        score = await assessment.GetScoreAsync(State.Id);
        // Timetable entries go onto State rather than a local field, so other pages can reuse
        // them.
        State.TableEntries = await table.GetEntriesAsync(State.Id, TypeOfTable.Teacher);
        
        // Check for active consultation.
        if (State.Consultations == null)
        {
            consultations = await conso.GetConsultationsByTeacherAsync(State.Id);
            if (consultations != null)
                State.Consultations = consultations;
            else
                State.Consultations = new List<ConsultationResult>();
        }
        else
        {
            consultations = State.Consultations;
        }
        // Only admins load absent students; for others absents stays null.
        if (State.IsAdmin)
        {
            if (State.AbsentStudents == null)
            {
                absents = await reg.GetAbsentsAsync();
                if (absents != null)
                    State.AbsentStudents = absents;
                else
                    State.AbsentStudents = new List<StudentDto>();
            }
            else
            {
                absents = State.AbsentStudents;
            }
        }
        dashBusy = false;
        StateHasChanged();
    }
    private async void RefreshLinks()
    {
        await tr.RefreshDataAsync();
        await GetLinkData();
    }
    private async void RefreshDash()
    {
        // Clearing the cached values forces GetDashData to fetch consultations and absents again
        // instead of reusing State.
        score = null;
        State.Consultations = null;
        State.AbsentStudents = null;
        await GetDashData();
    }
    private async void LogOut()
    {
        absents = null;
        State.Consultations = null;
        // State.Score is cleared here, not the local score field.
        State.Score = null;
        await tr.LogOutAsync();
        mgr.NavigateTo("/login", false, false);
    }
    private async void AddTest()
    {
        addTestVisible = true;
        StateHasChanged();
        State.VisiblePops.Add("Add Work");
        // Polls every millisecond and hides the popup only once "Add Work" has been removed from
        // the set by other code.
        while (State.VisiblePops.Contains("Add Work"))
        {
            await Task.Delay(1);
        }
        addTestVisible = false;
        StateHasChanged();
    }
}
