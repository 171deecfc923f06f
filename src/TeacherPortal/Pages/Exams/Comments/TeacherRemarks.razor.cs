/*
 * Lists exam comments for a chosen form and exam, and opens add and edit popups over that list.
 * The select handlers store formId and examId, and GetNotes queries only once both are set. Add
 * and Edit register a popup name in the shared State.VisiblePops, then poll until that name is
 * gone, reload the list and hide the popup again.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.ResultDtos;
using Microsoft.AspNetCore.Components;
using MercuryClient.Repos;

namespace TeacherPortal.Pages.Exams.Comments
{
    public partial class TeacherRemarks
    {
        IEnumerable<Exam>? exams;
        IEnumerable<Form>? forms;
        IEnumerable<ExamCommentResult>? notes;
        string formId = string.Empty;
        long examId = 0;
        bool addVisible;
        long id = 0;
        bool editVisible;

        [Inject]
        State State { get; set; } = default!;
        [Inject]
        ClientStudent std { get; set; } = default!;
        [Inject]
        ClientExam xam { get; set; } = default!;
        [Inject]
        ClientExamComment com { get; set; } = default!;
        [Inject]
        ClientForm form { get; set; } = default!;

        /// <summary>
        /// With examId 0 or an empty formId nothing is fetched and the current list stays as it
        /// was. Results are ordered by student full name.
        /// </summary>
        async Task GetNotes()
        {
            if (examId > 0 && !string.IsNullOrEmpty(formId))
            {
                notes = await com.GetExamCommentsAsync(formId, examId);
                notes = notes?.OrderBy(x => x.Student.FullName);
                StateHasChanged();
            }
        }

        void GetExam(ChangeEventArgs e)
        {
            // A null or empty value leaves the previous examId. Non-numeric text makes long.Parse
            // throw.
            var v = e?.Value?.ToString();
            if (!string.IsNullOrEmpty(v))
            {
                examId = long.Parse(v);
            }
        }

        void GetForm(ChangeEventArgs e)
        {
            var v = e?.Value?.ToString();
            if (!string.IsNullOrEmpty(v))
            {
                formId = v;
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            // Forms are limited to those returned for State.Id.
            forms = await form.GetLocalFormsAsync(State.Id);
            exams = await xam.GetWipExamsAsync();
        }

        async void Delete(long id)
        {
            // Only a successful delete reloads the list. A failed result leaves the list
            // unchanged.
            var res = await com.DeleteAsync(id);
            if (res.IsSuccess)
            {
                await GetNotes();
            }
        }

        async void Add()
        {
            addVisible = true;
            StateHasChanged();

            // The loop below ends only once this exact string is removed from State.VisiblePops,
            // so whatever closes the popup must remove the same name.
            State.VisiblePops.Add("Add Remark");
            while (State.VisiblePops.Contains("Add Remark"))
            {
                await Task.Delay(1);
            }
            await GetNotes();
            addVisible = false;
            StateHasChanged();
        }

        async void Edit(long id)
        {
            // this. is needed because the parameter shadows the field, and the field must be set
            // before the re-render shows the edit popup.
            this.id = id;
            editVisible = true;
            StateHasChanged();

            State.VisiblePops.Add("Edit Remark");
            while (State.VisiblePops.Contains("Edit Remark"))
            {
                await Task.Delay(1);
            }
            await GetNotes();
            editVisible = false;
            StateHasChanged();
        }
    }
}
