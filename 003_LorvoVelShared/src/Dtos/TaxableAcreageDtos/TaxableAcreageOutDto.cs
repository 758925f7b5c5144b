/*
 * Outbound parcel shape that embeds a party out DTO and also the full farm and account.
 */
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.FarmDtos;

namespace LorvoVel.Shared.Dtos.TaxableAcreageDtos;

public class TaxableAcreageOutDto : TaxableAcreageDtoBase<PartyOutDto>
{
    public FarmOutDto Farm { get; set; }
    public AccountOutDto Account { get; set; }
}
