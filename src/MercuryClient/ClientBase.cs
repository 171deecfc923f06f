/*
 * Base for the API clients. Each derived class turns a call into a path, and these helpers build
 * the URL, send JSON and read the reply. A read gives the type's default (null, false or zero) on
 * any error status or a 204. A write returns an OperationResult with the status outcome and the
 * raw reply text, and does not throw on an error status.
 */
using System.Net;
using System.Net.Http.Json;
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;

namespace MercuryClient;

/// <summary>Calls the school API at <see cref="State.BaseUrl"/>; what the API does not have comes back as null.</summary>
public abstract class ClientBase(HttpClient http, State state)
{
    protected State State { get; } = state;

    /// <summary>
    /// Trims trailing slashes so a base written with or without one yields a single slash before
    /// "api"; a null base leaves "/api/{path}".
    /// </summary>
    protected string Url(string path) => $"{State.BaseUrl?.TrimEnd('/')}/api/{path}";

    protected async Task<T> GetJsonAsync<T>(string path)
    {
        using var response = await http.GetAsync(Url(path));
        if (!response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.NoContent)
            return default;
        return await response.Content.ReadFromJsonAsync<T>();
    }

    protected async Task<T> PostForJsonAsync<T>(string path, object body)
    {
        // The body is serialised as its runtime type, so it must not be null.
        using var response = await http.PostAsync(Url(path), JsonContent.Create(body, body.GetType()));
        if (!response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.NoContent)
            return default;
        return await response.Content.ReadFromJsonAsync<T>();
    }

    protected Task<OperationResult> PostJsonAsync(string path, object body) => SendAsync(HttpMethod.Post, path, body);

    protected Task<OperationResult> PutJsonAsync(string path, object body) => SendAsync(HttpMethod.Put, path, body);

    protected Task<OperationResult> DeleteAtAsync(string path) => SendAsync(HttpMethod.Delete, path, null);

    private async Task<OperationResult> SendAsync(HttpMethod method, string path, object body)
    {
        using var request = new HttpRequestMessage(method, Url(path));
        // A null body sends the request with no content, as the read and mark-all-present calls
        // do.
        if (body is not null)
            request.Content = JsonContent.Create(body, body.GetType());
        using var response = await http.SendAsync(request);
        return new OperationResult
        {
            IsSuccess = response.IsSuccessStatusCode,
            Message = await response.Content.ReadAsStringAsync()
        };
    }
}
