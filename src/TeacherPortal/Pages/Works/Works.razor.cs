/*
 * Page component for one class, keyed by the route's class id, that loads the class and its works,
 * groups the works by year and runs the delete, add and edit dialogs. Each parameter change
 * reloads the class and rebuilds the groups. Each dialog handler polls until a flag or a named
 * entry in the shared State.VisiblePops clears, then rebuilds the groups and re-renders.
 */
using MercuryClient.Repos;

using Microsoft.AspNetCore.Components;

using AlrivelComponents.Components;

using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.ResultDtos;

namespace TeacherPortal.Pages.Works;

[Route("/work/{class}")]

public partial class Works : ComponentBase
{
    #region Parameters
    [Parameter] public string Class { get; set; }
    #endregion

    #region Injects
    [Inject] private State State { get; set; }
    [Inject] private ClientClass subject { get; set; }
    [Inject] private ClientWork work { get; set; }
    #endregion

    #region Variables
    /// <summary>
    /// Non-null Form and Subject with empty text stand in until OnParametersSetAsync replaces
    /// klass.
    /// </summary>
    private ClassResult klass = new ClassResult()
    {
        Form = new Form { Description = "" },
        Subject = new Subject { Name = "" },
    };

    private string classId = string.Empty;

    private List<Entry> entries = new List<Entry>();

    private bool loading = true;

    private InteractionBox.ResponseType responseType = InteractionBox.ResponseType.None;

    //Edit 
    private bool editVisible = false;
    private WorkPost editWork = new WorkPost();
    #endregion

    #region Override Methods
    protected override async Task OnParametersSetAsync()
    {
        klass = await subject.GetClassAsync(Class);
        await GetEntries();
        loading = false;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Builds one Entry per distinct year, with works newest first and entries newest year first.
    /// For example, works dated 2022-03, 2023-01 and 2022-09 give the years 2022 and 2023, then
    /// entries for 2023 (2023-01) and 2022 (2022-09, 2022-03).
    /// </summary>
    private async Task GetEntries()
    {
        entries = new List<Entry>();
        IEnumerable<Work>? works = await work.GetWorkByClassAsync(Class);
        List<int> years = new List<int>();
        int count = 0;
        if (works != null && works.Any())
        {
            foreach (Work item in works)
            {
                // The first work's year is added unchecked, because the list is still empty.
                if (count == 0)
                {
                    years.Add(item.Date.Year);                    
                }
                else
                {
                    int toAdd = item.Date.Year;
                    if (!years.Contains(toAdd)) { years.Add(toAdd); }
                }
                count += 1;
            }
        }
        // When works is null or empty, years stays empty, so works is never read here.
        foreach (int itm in years)
        {
            entries.Add(new Entry { Works = works.Where(test => test.Date.Year == itm).OrderByDescending(x => x.Date).ToList(), Year = itm });
        }
        // Negating the comparison sorts years descending.
        entries.Sort((x, y) => x.Year.CompareTo(y.Year) * -1);
    }
    #endregion

    #region Delete
    private bool visible = false;
    private async void Delete(string id)
    {
        // Reset first so a Yes left over from an earlier prompt cannot trigger this deletion.
        responseType = InteractionBox.ResponseType.None;
        visible = true;
        
        // Waits, checking every millisecond, until something else sets visible to false.
        while (visible)
        {
            await Task.Delay(1);
        }
        if (responseType == InteractionBox.ResponseType.Yes)
        {
            try
            {
                var result = await work.DeleteAsync(id);
                // The list is reloaded only on success, and exceptions are only written to the
                // console.
                if (result.IsSuccess)
                {
                    await GetEntries();
                    StateHasChanged();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
    #endregion

    #region Edit Work
    private async void OpenEdit(WorkPost test)
    {
        editWork = test;
        editVisible = true;
        StateHasChanged();
        // This exact string must be removed from VisiblePops to end the wait below.
        State.VisiblePops.Add("Edit Work");
        while (State.VisiblePops.Contains("Edit Work"))
        {
            await Task.Delay(1);
        }
        await GetEntries();
        editVisible = false;
        StateHasChanged();
    }
    #endregion

    #region Add
    private bool addVisible = false;
    private async void OpenAdd(string id)
    {
        classId = id;
        addVisible = true;
        StateHasChanged();
        // Like OpenEdit, the wait ends only when "Add Work" is removed from VisiblePops.
        State.VisiblePops.Add("Add Work");
        while (State.VisiblePops.Contains("Add Work"))
        {
            await Task.Delay(1);
        }
        await GetEntries();
        addVisible = false;
        StateHasChanged();
    }
    #endregion

    #region Struct
    /// <summary>
    /// One year and its works, as built by GetEntries.
    /// </summary>
    private struct Entry
    {
        public int Year { get; set; }
        public List<Work> Works { get; set; }
    }
    #endregion
}
