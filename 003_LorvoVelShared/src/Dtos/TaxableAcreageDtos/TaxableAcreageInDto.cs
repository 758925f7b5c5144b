/*
 * Inbound shape for a taxable parcel that embeds a party in DTO.
 */
namespace LorvoVel.Shared.Dtos.TaxableAcreageDtos;

public class TaxableAcreageInDto : TaxableAcreageDtoBase<PartyInDto>
{
}
