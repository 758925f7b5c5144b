/*
 * Owner create payload using the party create shape, with interested party ids defaulting to
 * empty.
 */
using System.Collections.Generic;

namespace LorvoVel.Shared.Dtos.OwnerDtos;

public class OwnerCreateDto : OwnerDtoBase<PartyCreateDto>
{
    public ICollection<int> InterestedPartyIds { get; set; } = new List<int>();
}
