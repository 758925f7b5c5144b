/*
 * Immutable lookup row: id, display name and an optional code. It shows as its name where a screen
 * renders the row itself (the grain sales quick view's Projected / Actual column).
 */
namespace LorvoVel.Shared.Dtos;

public record LookupDto(int Id, string Name, string Code = null)
{
    public override string ToString() => Name;
}
