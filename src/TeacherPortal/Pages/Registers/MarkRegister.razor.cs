/*
 * Loads the class forms and days whenever parameters are set: admins get every form, other users
 * only the forms for their State.Id. Picking a class stores its id and loads that class's
 * students. Save posts the single register bound to the page, and SaveAll marks the whole chosen
 * class present for the chosen day. Both set msg and css and then re-render.
 */
using Microsoft.AspNetCore.Components;
using MercuryClient.Repos;
using AlrivelSchooling.Models.Enums;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;
using AlrivelSchooling.Dtos;

namespace TeacherPortal.Pages.Registers;

public partial class MarkRegister
{
    [Parameter]
    public bool Visible { get; set; }
    RegisterPost register = new RegisterPost();
    IEnumerable<StudentPost> students;
    IEnumerable<Form> classForms;
    IEnumerable<Day> days;
    string classId;
    string msg = string.Empty;
    string css;

    protected override async Task OnParametersSetAsync()
    {
        if (State.IsAdmin)
        {
            // If GetAllAsync returns null, the ?. leaves classForms null rather than throwing.
            classForms = (await form.GetAllAsync())?.Select(x => (Form)x);
        }
        else
            classForms = await form.GetLocalFormsAsync(State.Id);

        days = await day.GetAllAsync(true);
    }
    async Task ClassChanged(ChangeEventArgs e)
    {
        var classId = e?.Value?.ToString();
        // A null selection leaves classId and the loaded students unchanged, but the page still
        // re-renders.
        if (classId is not null)
        {
            this.classId = classId;
            students = await student.GetLeanStudentsAsync(classId);
        }
        StateHasChanged();
    }
    async void Save()
    {
        // The student is looked up only to name them in the message; if none matches, the name
        // comes out empty.
        var std = students?.Where(x => x.Id == register.StudentId)?.FirstOrDefault();
        var result = await reg.AddAsync(register);
        if (result.IsSuccess)
        {
            css = "text-success";
            msg = $"Successfully added the register {std?.FullName()}";
        }
        else
        {
            css = "text-danger";
            msg = $"Failed to add the register {std?.FullName()}. " + result.Message;
        }
        // The void handler's automatic render runs before the await finishes, so this render is
        // what shows the result.
        StateHasChanged();
    }
    async void SaveAll()
    {
        // Without a chosen class and a positive DayId, nothing is sent and the previous message
        // stays.
        if ((classId is not null) && (register.DayId > 0))
        {
            var result = await reg.MarkAllPresentAsync(classId, register.DayId);
            if (result.IsSuccess)
            {
                css = "text-success";
                msg = $"Successfully marked all students as present.";
            }
            else
            {
                css = "text-danger";
                msg = $"Failed to mark all the students present. " + result.Message;
            }
        }
        StateHasChanged();
    }
    [Inject]
    AlrivelSchooling.Dtos.State State { get; set; }
    [Inject]
    ClientDay day { get; set; }
    [Inject]
    ClientStudent student { get; set; }
    [Inject]
    ClientForm form { get; set; }
    [Inject]
    ClientRegister reg { get; set; }
}
