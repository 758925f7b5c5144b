// Stand-in for the API server's database: entities kept in memory as JSON objects by entity name
// and integer id, seeded from seed.json, with the search that the API's search endpoints run.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using LorvoVel.Shared.Queries;

namespace LorvoVel.Backend;

public class EntityStore
{
    private readonly Dictionary<string, SortedDictionary<int, JsonObject>> _entities = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, int> _lastIds = new(StringComparer.OrdinalIgnoreCase);
    private readonly object _lock = new();

    public EntityStore(string seedFile)
    {
        if (!File.Exists(seedFile)) return;
        foreach (var (entity, rows) in JsonNode.Parse(File.ReadAllText(seedFile))!.AsObject().Where(p => p.Value is JsonArray))
            foreach (var row in rows!.AsArray())
                Add(entity, row!.AsObject().DeepClone().AsObject());
    }

    public IEnumerable<JsonObject> All(string entity)
    {
        lock (_lock) return _entities.TryGetValue(entity, out var rows) ? rows.Values.ToList() : new List<JsonObject>();
    }

    public JsonObject Get(string entity, int id)
    {
        lock (_lock) return _entities.TryGetValue(entity, out var rows) && rows.TryGetValue(id, out var row) ? row : null;
    }

    /// <summary>
    /// Stores the object under its own id, or under a new one where it has none (0 or missing);
    /// a new id is never one that the entity has given before, even where that row was deleted.
    /// </summary>
    public JsonObject Add(string entity, JsonObject item)
    {
        lock (_lock)
        {
            if (!_entities.TryGetValue(entity, out var rows)) _entities[entity] = rows = new SortedDictionary<int, JsonObject>();
            var id = Read(item, "id") is JsonValue v && v.TryGetValue<int>(out var given) && given > 0 ? given : _lastIds.GetValueOrDefault(entity) + 1;
            _lastIds[entity] = Math.Max(_lastIds.GetValueOrDefault(entity), id);
            item["id"] = id;
            rows[id] = item;
            return item;
        }
    }

    public bool Update(string entity, int id, JsonObject changes)
    {
        lock (_lock)
        {
            var row = Get(entity, id);
            if (row == null) return false;
            foreach (var (key, value) in changes.ToList())
                row[Key(row, key) ?? key] = value?.DeepClone();
            row["id"] = id;
            return true;
        }
    }

    public bool Delete(string entity, int id)
    {
        lock (_lock) return _entities.TryGetValue(entity, out var rows) && rows.Remove(id);
    }

    /// <summary>
    /// The items that pass every filter, sorted, and the page asked for (all where PageSize is 0),
    /// with the count of all that passed.
    /// </summary>
    public (List<JsonObject> Items, int Total) Search(IEnumerable<JsonObject> items, SearchRequest request)
    {
        var matched = items.Where(item => request.Filters?.All(f => Matches(item, f)) ?? true);
        IOrderedEnumerable<JsonObject> sorted = null;
        foreach (var sort in request.Sorts ?? new List<QuerySort>())
        {
            var descending = string.Equals(sort.Direction, "desc", StringComparison.OrdinalIgnoreCase);
            Func<JsonObject, object> key = item => SortKey(Read(item, sort.Field));
            sorted = sorted == null
                ? descending ? matched.OrderByDescending(key, Comparer<object>.Create(Compare)) : matched.OrderBy(key, Comparer<object>.Create(Compare))
                : descending ? sorted.ThenByDescending(key, Comparer<object>.Create(Compare)) : sorted.ThenBy(key, Comparer<object>.Create(Compare));
        }
        var list = (sorted ?? matched).ToList();
        var page = request.PageSize > 0 ? list.Skip(Math.Max(request.CurrentPage, 0) * request.PageSize).Take(request.PageSize).ToList() : list;
        return (page, list.Count);
    }

    private static bool Matches(JsonObject item, QueryFilter filter)
    {
        var result = Test(Read(item, filter.Field), filter.Operator, filter.Value is JsonElement e ? JsonNode.Parse(e.GetRawText()) : JsonValue.Create(filter.Value?.ToString()))
                     && (filter.AndFilters?.All(f => Matches(item, f)) ?? true);
        return result || (filter.OrFilters?.Any(f => Matches(item, f)) ?? false);
    }

    private static bool Test(JsonNode actual, string op, JsonNode expected)
    {
        var left = SortKey(actual);
        var text = Convert.ToString(left, CultureInfo.InvariantCulture) ?? "";
        var wanted = expected is JsonValue ? Convert.ToString(SortKey(expected), CultureInfo.InvariantCulture) ?? "" : "";
        return op switch
        {
            "eq" => Compare(left, SortKey(expected)) == 0,
            "neq" => Compare(left, SortKey(expected)) != 0,
            "lt" => Compare(left, SortKey(expected)) < 0,
            "lte" => Compare(left, SortKey(expected)) <= 0,
            "gt" => Compare(left, SortKey(expected)) > 0,
            "gte" => Compare(left, SortKey(expected)) >= 0,
            "contains" => text.Contains(wanted, StringComparison.OrdinalIgnoreCase),
            "not contains" => !text.Contains(wanted, StringComparison.OrdinalIgnoreCase),
            "starts with" => text.StartsWith(wanted, StringComparison.OrdinalIgnoreCase),
            "ends with" => text.EndsWith(wanted, StringComparison.OrdinalIgnoreCase),
            "in" => expected is JsonArray values && values.Any(v => Compare(left, SortKey(v)) == 0),
            _ => true
        };
    }

    /// <summary>
    /// A comparable value of a JSON node: a number, a date, a bool, a string, or null.
    /// </summary>
    private static object SortKey(JsonNode node)
    {
        if (node is not JsonValue) return null;
        var element = JsonSerializer.SerializeToElement(node);
        return element.ValueKind switch
        {
            JsonValueKind.Number => element.GetDecimal(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            JsonValueKind.String when decimal.TryParse(element.GetString(), NumberStyles.Number, CultureInfo.InvariantCulture, out var number) => number,
            JsonValueKind.String when DateTime.TryParse(element.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var date) => date,
            JsonValueKind.String => element.GetString(),
            _ => null
        };
    }

    private static int Compare(object a, object b) => (a, b) switch
    {
        (null, null) => 0,
        (null, _) => -1,
        (_, null) => 1,
        (decimal x, decimal y) => x.CompareTo(y),
        (DateTime x, DateTime y) => x.CompareTo(y),
        (bool x, bool y) => x.CompareTo(y),
        _ => string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase)
    };

    /// <summary>
    /// The node at a dotted path such as "Account.Id", matching property names in any case.
    /// </summary>
    public static JsonNode Read(JsonNode node, string path)
    {
        foreach (var part in (path ?? "").Split('.'))
            node = node is JsonObject obj && Key(obj, part) is { } key ? obj[key] : null;
        return node;
    }

    private static string Key(JsonObject obj, string name) =>
        obj.Select(p => p.Key).FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
}
