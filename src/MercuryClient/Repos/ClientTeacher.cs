/*
 * Logs teachers in and out, keeping the teacher in State and a TeacherDto copy under one
 * localStorage key. Logging out removes that key and clears the teacher and several cached State
 * fields. Refreshing reloads the teacher, and it rewrites the stored copy only when one already
 * exists.
 */
using System.Text.Json;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using Microsoft.JSInterop;

namespace MercuryClient.Repos;

public class ClientTeacher(HttpClient http, State state, IJSRuntime js) : ClientBase(http, state)
{
    private const string LocalKey = "teacher";

    /// <summary>
    /// Only the status counts; the reply text is dropped.
    /// </summary>
    public async Task<bool> AuthenticateAsync(string id, string password) =>
        (await PostJsonAsync("teachers/authenticate", new Teacher { Id = id, Password = password })).IsSuccess;

    public Task<Teacher> GetTeacherAsync(string id) => GetJsonAsync<Teacher>($"teachers/{id}");

    /// <summary>Remembers the logged-in teacher in the browser's localStorage.</summary>
    public async Task LogInAsync() =>
        await js.InvokeVoidAsync("localStorage.setItem", LocalKey, JsonSerializer.Serialize((TeacherDto)State.Teacher));

    public async Task<TeacherDto> GetLocalAsync()
    {
        var json = await js.InvokeAsync<string>("localStorage.getItem", LocalKey);
        // A missing or empty item gives null.
        return string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize<TeacherDto>(json);
    }

    public async Task LogOutAsync()
    {
        await js.InvokeVoidAsync("localStorage.removeItem", LocalKey);
        State.Teacher = null;
        State.TableEntries = null;
        State.Consultations = null;
        State.AbsentStudents = null;
        State.IsRegisterMarked = null;
        State.Score = null;
    }

    /// <summary>Reloads the logged-in teacher from the API, and the remembered copy with it.</summary>
    public async Task RefreshDataAsync()
    {
        var teacher = await GetTeacherAsync(State.Id);
        // A failed fetch leaves State and the stored copy untouched.
        if (teacher is null)
            return;
        State.Teacher = teacher;
        // State.Teacher is set first because LogInAsync serialises it; the copy is rewritten only
        // if one was already stored.
        if (await GetLocalAsync() is not null)
            await LogInAsync();
    }
}
