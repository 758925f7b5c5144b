namespace LorvoVel.Shared.Dtos;

/// <summary>
/// One page of a search: its items and the count of all items that matched.
/// </summary>
public class ListResultDto<T>
{
    public List<T> Items { get; set; } = new();
    public int TotalItemCount { get; set; }
}
