/*
 * Inbound owner using the party in shape, with interested party ids defaulting to empty.
 */
using System.Collections.Generic;

namespace LorvoVel.Shared.Dtos.OwnerDtos;

public class OwnerInDto : OwnerDtoBase<PartyInDto>
{
    public ICollection<int> InterestedPartyIds { get; set; } = new List<int>();
}
