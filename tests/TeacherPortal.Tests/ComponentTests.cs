/*
 * Renders portal pages and shared components with bUnit and checks how they change navigation and
 * the shared State. A logged-out visit is sent to the login page and comes back after signing in.
 * Closing a pop takes its title out of the visible list. An interaction box's two buttons give
 * responses that depend on its message type.
 */
using AlrivelComponents.Components;
using Bunit;
using Microsoft.AspNetCore.Components;
using TeacherPortal.Pages.HomePages;
using TeacherPortal.Pages.Klasses;

namespace TeacherPortal.Tests;

public class ComponentTests : PortalTest
{
    [Fact]
    public async Task Authenticate_SendsALoggedOutTeacherToLogInAndBack()
    {
        var nav = Services.GetRequiredService<NavigationManager>();
        nav.NavigateTo("/classes");

        Render<Classes>();
        Assert.EndsWith("/login", nav.Uri);
        // The page that was asked for is remembered without its leading slash, which is what the
        // login uses later to send the teacher back.
        Assert.Equal("classes", State.Url);
        await DisposeComponentsAsync(); // the browser leaves the page for /login

        var login = Render<LogIn>();
        login.Find("#id").Change("T001");
        login.Find("#pwd").Change("banda123");
        login.Find("input[type=submit]").Click();

        login.WaitForAssertion(() => Assert.EndsWith("/classes", nav.Uri), TimeSpan.FromSeconds(10));
        // The remembered page is cleared once the redirect back has happened.
        Assert.Null(State.Url);
    }

    [Fact]
    public void PopContainer_ClosingClearsItsTitleFromVisiblePops()
    {
        State.VisiblePops.Add("Add Work");
        var cut = Render<PopContainer>(p => p.Add(x => x.Title, "Add Work").Add(x => x.Visible, true));

        cut.Find(".btn-close").Click();

        Assert.DoesNotContain("Add Work", State.VisiblePops);
        Assert.Empty(cut.FindAll(".pop"));
    }

    [Theory]
    [InlineData(InteractionBox.MessageType.Danger, InteractionBox.ResponseType.Yes, InteractionBox.ResponseType.No)]
    [InlineData(InteractionBox.MessageType.Question, InteractionBox.ResponseType.OK, InteractionBox.ResponseType.Cancel)]
    public void InteractionBox_AnswersByItsType(InteractionBox.MessageType type, InteractionBox.ResponseType confirm, InteractionBox.ResponseType refuse)
    {
        var answers = new List<InteractionBox.ResponseType>();
        var visible = true;
        // Each call renders a fresh box with Visible set to true, so the second click lands on a
        // visible box even though the first click set visible to false.
        IRenderedComponent<InteractionBox> Box() => Render<InteractionBox>(p => p
            .Add(x => x.Type, type).Add(x => x.Visible, true)
            .Add(x => x.ResponseChanged, r => answers.Add(r))
            .Add(x => x.VisibleChanged, v => visible = v));

        Box().FindAll("button")[0].Click();
        Box().FindAll("button")[1].Click();

        // The first button gives the confirming answer and the second the refusing one: Yes then
        // No for Danger, OK then Cancel for Question.
        Assert.Equal(new[] { confirm, refuse }, answers);
        Assert.False(visible);
    }
}
