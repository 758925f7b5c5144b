/*
 * Immutable lookup row: id, display name and an optional code.
 */
namespace LorvoVel.Shared.Dtos;

public record LookupDto(int Id, string Name, string Code = null);
