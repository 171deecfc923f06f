/*
 * Gives the host one extension call that registers the school API repositories as scoped services.
 * The repositories shown take an HttpClient and a State in their constructors, so both must also
 * be registered, as Program does.
 */
using MercuryClient.Data;
using MercuryClient.Repos;
using Microsoft.Extensions.DependencyInjection;

namespace MercuryClient;

public static class ServiceCollectionExtensions
{
    /// <summary>Registers every repository of the school API client.</summary>
    public static IServiceCollection AddMercuryClient(this IServiceCollection services)
    {
        // In a Blazor WebAssembly app the scope lasts as long as the app, so each repository acts
        // as one instance per running app.
        services.AddScoped<ClientAdminComment>();
        services.AddScoped<ClientAssessment>();
        services.AddScoped<ClientClass>();
        services.AddScoped<ClientConsultation>();
        services.AddScoped<ClientConsultationCount>();
        services.AddScoped<ClientConsultationDeclaration>();
        services.AddScoped<ClientDay>();
        services.AddScoped<ClientExam>();
        services.AddScoped<ClientExamComment>();
        services.AddScoped<ClientExamTest>();
        services.AddScoped<ClientForm>();
        services.AddScoped<ClientMark>();
        services.AddScoped<ClientMeeting>();
        services.AddScoped<ClientNews>();
        services.AddScoped<ClientNote>();
        services.AddScoped<ClientProfile>();
        services.AddScoped<ClientRegister>();
        services.AddScoped<ClientReport>();
        services.AddScoped<ClientStudent>();
        services.AddScoped<ClientSubjectComment>();
        services.AddScoped<ClientTeacher>();
        services.AddScoped<ClientTimesheet>();
        services.AddScoped<ClientTimetable>();
        services.AddScoped<ClientWork>();
        services.AddScoped<ClientAssignment>();
        // Returns the same collection so further registrations can be chained.
        return services;
    }
}
