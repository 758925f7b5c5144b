namespace LorvoVel.Shared.Queries;

/// <summary>
/// One condition on a field ("eq", "neq", "lt", "lte", "gt", "gte", "contains", "not contains",
/// "in", "starts with", "ends with"), with the conditions that must hold with it (AndFilters) or
/// may hold instead of it (OrFilters).
/// </summary>
public class QueryFilter
{
    public QueryFilter(string field, string @operator, object value)
    {
        Field = field;
        Operator = @operator;
        Value = value;
    }

    public string Field { get; set; }
    public string Operator { get; set; }
    public object Value { get; set; }
    public List<QueryFilter> AndFilters { get; set; } = new();
    public List<QueryFilter> OrFilters { get; set; } = new();
}
