/*
 * Immutable vendor type lookup carrying an organisation control code and enabled flag.
 */
namespace LorvoVel.Shared.Dtos;
public record VendorTypeDto(int Id, string Name, string Code, string OrgControlCode, bool Enabled);
