/*
 * Holds a sort field and direction, both nullable, so a request may carry no sort at all.
 */
namespace LorvoVel.Shared.Queries
{
    public record QuerySort (
        string? Field,
        string? Direction);
}
