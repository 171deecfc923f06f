/*
 * Starts the WebAssembly teacher portal. It mounts App and HeadOutlet, then registers as scoped
 * services an HttpClient based at the host's base address, one State and the API repositories, and
 * runs the app.
 */
using System;
using System.Net.Http;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using TeacherPortal;
using MercuryClient;
using AlrivelSchooling.Dtos;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddScoped<State>();
builder.Services.AddMercuryClient();

await builder.Build().RunAsync();
