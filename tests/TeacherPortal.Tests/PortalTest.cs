using AngleSharp.Dom;
using AlrivelSchooling.Dtos;
using Bunit;
using MercuryClient;
using MercuryClient.Repos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using SchoolApi;

namespace TeacherPortal.Tests;

/// <summary>Renders the portal's pages with the services Program.cs registers, against the API stand-in running in-process.</summary>
public abstract class PortalTest : BunitContext
{
    /// <summary>
    /// Shared timeout for every WaitForAssertion in the tests.
    /// </summary>
    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    protected readonly WebApplicationFactory<Db> Api = new();

    protected PortalTest()
    {
        // Pages call JS such as localStorage. Loose mode returns defaults instead of failing
        // unplanned calls.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // The factory's client sends requests to the in-process server rather than over the
        // network.
        Services.AddScoped(_ => Api.CreateClient());
        Services.AddScoped<State>();
        Services.AddMercuryClient();
        State.BaseUrl = Api.Server.BaseAddress.ToString();
    }

    /// <summary>Finds an element and fires its event in one step of the renderer, so that no re-render comes between.</summary>
    protected static void Do<T>(IRenderedComponent<T> cut, string css, Action<IElement> act, int i = 0) where T : IComponent =>
        cut.InvokeAsync(() => act(cut.FindAll(css)[i])).Wait();

    protected State State => Services.GetRequiredService<State>();

    protected T Repo<T>() => Services.GetRequiredService<T>();

    /// <summary>
    /// T002's password equals its id, which the home page test for the warning relies on.
    /// </summary>
    private static readonly Dictionary<string, string> Passwords = new() { ["T001"] = "banda123", ["T002"] = "T002" };

    /// <summary>Logs a seeded teacher in with their password, through the calls the log-in page makes.</summary>
    protected async Task LogInAsync(string id = "T001")
    {
        var teachers = Repo<ClientTeacher>();
        Assert.True(await teachers.AuthenticateAsync(id, Passwords[id]));
        // The teacher is set straight on State, skipping the log-in page.
        State.Teacher = await teachers.GetTeacherAsync(id);
    }

    protected override void Dispose(bool disposing)
    {
        // The renderer and services go first, so components are torn down while the API is still
        // running.
        base.Dispose(disposing);
        if (disposing)
            Api.Dispose();
    }
}
