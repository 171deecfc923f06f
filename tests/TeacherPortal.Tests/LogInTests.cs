/*
 * Covers the log-in page through its form. The LogIn helper fills the ID and password, optionally
 * ticks remember, and submits. A correct password navigates home, sets State and, when remembered,
 * stores the teacher through localStorage. A wrong password or an unreachable API shows the error
 * and leaves the form in place.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using TeacherPortal.Pages.HomePages;

namespace TeacherPortal.Tests;

public class LogInTests : PortalTest
{
    /// <summary>
    /// Returns right after the click; the sign-in runs asynchronously, so callers must wait for its
    /// effects.
    /// </summary>
    private IRenderedComponent<LogIn> LogIn(string id, string password, bool remember = false)
    {
        var cut = Render<LogIn>();
        cut.Find("#id").Change(id);
        cut.Find("#pwd").Change(password);
        if (remember)
            cut.Find("#act").Change(true);
        cut.Find("input[type=submit]").Click();
        return cut;
    }

    [Fact]
    public void LogIn_RememberedGoesHome()
    {
        // Starting at /login makes the move home show up as a change of Uri.
        Services.GetRequiredService<NavigationManager>().NavigateTo("/login");
        var cut = LogIn("T001", "banda123", remember: true);

        cut.WaitForAssertion(() => Assert.Equal("http://localhost/", Services.GetRequiredService<NavigationManager>().Uri), TimeSpan.FromSeconds(10));
        Assert.Equal("T001", State.Id);
        // bUnit's loose JS interop records the localStorage.setItem call. Its second argument is
        // the stored value, which must contain the quoted ID.
        var kept = JSInterop.Invocations["localStorage.setItem"].Single();
        Assert.Contains("\"T001\"", (string)kept.Arguments[1]);
    }

    [Fact]
    public void LogIn_WrongPasswordShowsTheError()
    {
        var cut = LogIn("T001", "wrong");

        cut.WaitForAssertion(() => Assert.Contains("Log in failed", cut.Find("p.text-danger").TextContent), TimeSpan.FromSeconds(10));
        Assert.False(State.IsUserLoggedIn);
    }

    [Fact]
    public void LogIn_UnreachableApiShowsTheError()
    {
        var cut = Render<LogIn>();
        // The API is disposed after the page renders but before the submit, so only the sign-in
        // request fails.
        Api.Dispose(); // the school API cannot be reached
        cut.Find("#id").Change("T001");
        cut.Find("#pwd").Change("banda123");
        cut.Find("input[type=submit]").Click();

        cut.WaitForAssertion(() => Assert.Contains("Log in failed", cut.Find("p.text-danger").TextContent), TimeSpan.FromSeconds(10));
        // The submit button is still there, so the teacher can try again.
        Assert.NotEmpty(cut.FindAll("input[type=submit]"));
    }
}
