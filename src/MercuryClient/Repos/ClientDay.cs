using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;

namespace MercuryClient.Repos;

public class ClientDay(HttpClient http, State state) : ClientBase(http, state)
{
    /// <summary>The school days, the latest first when <paramref name="latestFirst"/> (to mark), else in date order (to view).</summary>
    public Task<IEnumerable<Day>> GetAllAsync(bool latestFirst) => GetJsonAsync<IEnumerable<Day>>($"days?latestFirst={latestFirst}");
}
