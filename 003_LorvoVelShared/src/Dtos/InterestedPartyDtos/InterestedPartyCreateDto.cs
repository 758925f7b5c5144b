/*
 * Creation variant using creation-shaped party and account records, plus owner ids that start as
 * an empty list rather than null.
 */
using System.Collections.Generic;
using LorvoVel.Shared.Dtos.AccountDtos;

namespace LorvoVel.Shared.Dtos.InterestedPartyDtos;

public class InterestedPartyCreateDto : InterestedPartyDtoBase<PartyCreateDto, AccountCreateDto>
{
    public ICollection<int> OwnerIds { get; set; } = new List<int>();
}
