// Part of the school API stand-in: the in-memory store. Each part of the API adds its collections
// to this partial class; the seed files' top-level keys are the collections' names.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace SchoolApi;

public partial class Db
{
    public static readonly JsonSerializerOptions SeedOptions = new(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter() }
    };

    /// <summary>Merges every seed file of the folder into one store.</summary>
    public static Db Load(string folder)
    {
        var all = new JsonObject();
        foreach (var file in Directory.GetFiles(folder, "*.json").Order())
            foreach (var (key, value) in JsonNode.Parse(File.ReadAllText(file))!.AsObject().ToList())
                all[key] = value?.DeepClone();
        return all.Deserialize<Db>(SeedOptions);
    }

    /// <summary>The next free number for a collection keyed by a number.</summary>
    public static long NextId<T>(IEnumerable<T> items, Func<T, long> id) => items.Select(id).DefaultIfEmpty().Max() + 1;
}
