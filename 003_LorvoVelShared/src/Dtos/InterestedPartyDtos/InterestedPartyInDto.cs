/*
 * Input variant using input-shaped party and account records, plus owner ids that start as an
 * empty list.
 */
using System.Collections.Generic;
using LorvoVel.Shared.Dtos.AccountDtos;

namespace LorvoVel.Shared.Dtos.InterestedPartyDtos;

public class InterestedPartyInDto : InterestedPartyDtoBase<PartyInDto, AccountInDto>
{
    public ICollection<int> OwnerIds { get; set; } = new List<int>();
}
