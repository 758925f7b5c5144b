/*
 * A lookup row to add or update: its id, the lookup table and the row's fields.
 */
namespace LorvoVel.Shared.Dtos;

public record LookupInDto(int? Id, string LookupType, LookupData Data);
