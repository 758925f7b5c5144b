/*
 * Immutable tax flag lookup whose value equality compares all five fields, Mask included.
 */
namespace LorvoVel.Shared.Dtos;
public record TaxFlagDto(int Id, string Name, string Mask, string Code, string OrgControlCode);
