/*
 * Page position and size of a search; SearchRequest implements it.
 */
namespace LorvoVel.Shared.Queries;

public interface IPaging
{
    int CurrentPage { get; }
    int PageSize { get; }
}
