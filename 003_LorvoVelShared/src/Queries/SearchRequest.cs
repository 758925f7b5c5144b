namespace LorvoVel.Shared.Queries;

/// <summary>
/// A search of an entity endpoint: the zero-based page, its size (0 for all items), the sorts
/// and the filters, all of which must hold.
/// </summary>
public class SearchRequest : IPaging
{
    public SearchRequest(int currentPage = 0, int pageSize = 0, List<QuerySort> sorts = null, List<QueryFilter> filters = null)
    {
        CurrentPage = currentPage;
        PageSize = pageSize;
        Sorts = sorts ?? new List<QuerySort>();
        Filters = filters ?? new List<QueryFilter>();
    }

    public int CurrentPage { get; set; }
    public int PageSize { get; set; }
    public List<QuerySort> Sorts { get; set; }
    public List<QueryFilter> Filters { get; set; }
}
