/*
 * Create shape for a taxable parcel that embeds a party create DTO.
 */
namespace LorvoVel.Shared.Dtos.TaxableAcreageDtos;

public class TaxableAcreageCreateDto : TaxableAcreageDtoBase<PartyCreateDto>
{
}
