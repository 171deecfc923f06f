// Part of the school API stand-in: the in-memory store. Each part of the API adds its collections
// to this partial class; the seed file's top-level keys are the collections' names.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SchoolApi;

public partial class Db
{
    private static readonly JsonSerializerOptions SeedOptions = new(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter() }
    };

    public static Db Load(string file) => JsonSerializer.Deserialize<Db>(File.ReadAllText(file), SeedOptions);

    /// <summary>The next free number for a collection keyed by a number.</summary>
    public static long NextId<T>(IEnumerable<T> items, Func<T, long> id) => items.Select(id).DefaultIfEmpty().Max() + 1;
}
