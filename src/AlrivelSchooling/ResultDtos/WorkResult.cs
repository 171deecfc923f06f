using AlrivelSchooling.Models;

namespace AlrivelSchooling.ResultDtos;

/// <summary>A work as the API returns it on its own.</summary>
public class WorkResult : Work
{
}
