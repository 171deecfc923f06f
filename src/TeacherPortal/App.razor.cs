/*
 * Root component that renders nothing until an API base URL is known, then shows the router. On
 * initialization it reads /env.json through the injected HttpClient, stores the development flag
 * in the shared State and picks the base URL from that flag. Pages whose route matches render
 * inside MainLayout, and focus then moves to their first h1. Unmatched addresses get a "Not found"
 * title and message, also inside MainLayout.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using AlrivelSchooling.Dtos;
using MercuryClient.Data.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using TeacherPortal.Layout;
namespace TeacherPortal
{
    public class App : ComponentBase
    {
        [Inject]
        private State State { get; set; }
        [Inject]
        private HttpClient client { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // While BaseUrl is null the tree stays empty. ComponentBase renders again once
            // OnInitializedAsync's task completes, so the router appears after the URL has been
            // chosen.
            if (State.BaseUrl is null) return;
            builder.OpenComponent<Router>(0);
            builder.AddComponentParameter(1, "AppAssembly", typeof(App).Assembly);
            // Found is a template that takes the matched RouteData and renders the page through
            // RouteView.
            builder.AddAttribute(2, "Found", new RenderFragment<RouteData>(routeData => found =>
            {
                found.OpenComponent<RouteView>(3);
                found.AddComponentParameter(4, "RouteData", routeData);
                found.AddComponentParameter(5, "DefaultLayout", typeof(MainLayout));
                found.CloseComponent();
                found.AddMarkupContent(6, "\r\n        ");
                found.OpenComponent<FocusOnNavigate>(7);
                found.AddComponentParameter(8, "RouteData", routeData);
                // FocusOnNavigate puts focus on the first element matching this selector after
                // each navigation.
                found.AddComponentParameter(9, "Selector", "h1");
                found.CloseComponent();
            }));
            builder.AddAttribute(10, "NotFound", new RenderFragment(notFound =>
            {
                notFound.OpenComponent<PageTitle>(11);
                notFound.AddAttribute(12, "ChildContent", new RenderFragment(title => title.AddContent(13, "Not found")));
                notFound.CloseComponent();
                notFound.AddMarkupContent(14, "\r\n        ");
                notFound.OpenComponent<LayoutView>(15);
                notFound.AddComponentParameter(16, "Layout", typeof(MainLayout));
                notFound.AddAttribute(17, "ChildContent", new RenderFragment(content =>
                    content.AddMarkupContent(18, "<p role=\"alert\">Sorry, there's nothing at this address.</p>")));
                notFound.CloseComponent();
            }));
            builder.CloseComponent();
        }
        
        private async Task<bool> IsDev()
        {
            try
            {
                // GetFromJsonAsync throws on a non-success status or malformed JSON; a JSON null
                // body gives a null env, which the next line treats as not dev.
                var env = await client.GetFromJsonAsync<Env>("/env.json");
                return env != null && env.IsDev;
            }
            catch (Exception ex)
            {
                // Any failure is only logged, and the app falls back to the non-development URL.
                Console.WriteLine("Failed to load environment: " + ex.Message);
                return false;
            }
        }
        protected override async Task OnInitializedAsync()
        {
            // The flag has to be set first, because the base URL below is chosen from it.
            State.IsDev = await IsDev();
            State.BaseUrl = State.IsDev
                ? "https://localhost:7280"
                : "https://schoolapi.example";
        }

    }
}
