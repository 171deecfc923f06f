/*
 * Reads news bulletins: the latest four, or one by id in full or in brief.
 */
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;

namespace MercuryClient.Repos;

public class ClientNews(HttpClient http, State state) : ClientBase(http, state)
{
    /// <summary>The four latest bulletins in brief.</summary>
    public Task<IEnumerable<NewsDto>> GetTopFourAsync() => GetJsonAsync<IEnumerable<NewsDto>>("news?top=4");

    public Task<Newsletter> GetNewsAsync(long id) => GetJsonAsync<Newsletter>($"news/{id}");

    /// <summary>
    /// Appends "/brief" to the same id path as GetNewsAsync and returns the lighter NewsDto.
    /// </summary>
    public Task<NewsDto> GetNewsDtoAsync(long id) => GetJsonAsync<NewsDto>($"news/{id}/brief");
}
