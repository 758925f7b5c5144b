/*
 * Outbound owner that adds an internal id, the owner's screening result and its interested
 * parties, with that list defaulting to empty.
 */
using System.Collections.Generic;
using LorvoVel.Shared.Dtos.InterestedPartyDtos;
using LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;

namespace LorvoVel.Shared.Dtos.OwnerDtos;

public class OwnerOutDto : OwnerDtoBase<PartyOutDto>
{
    public string InternalId { get; set; }
    public OFACAccountInfoOutDto OFACAccountInfo { get; set; }
    public ICollection<InterestedPartyOutDto> InterestedParties { get; set; } = new List<InterestedPartyOutDto>();
}
