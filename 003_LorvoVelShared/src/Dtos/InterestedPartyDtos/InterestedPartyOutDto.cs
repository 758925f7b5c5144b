/*
 * Output variant using output-shaped party and account records, carrying full owner records rather
 * than ids, empty by default.
 */
using System.Collections.Generic;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.OwnerDtos;

namespace LorvoVel.Shared.Dtos.InterestedPartyDtos;

public class InterestedPartyOutDto : InterestedPartyDtoBase<PartyOutDto, AccountOutDto>
{
    public ICollection<OwnerOutDto> Owners { get; set; } = new List<OwnerOutDto>();
}
