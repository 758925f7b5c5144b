/*
 * Paging request record: omitted arguments give CurrentPage 0 and PageSize 10, and instances
 * compare by value.
 */
namespace LorvoVel.Shared.Queries;

public record PagingData (
        int CurrentPage = 0,
        int PageSize = 10
        ) : IPaging;
