/*
 * Update variant of the named party record, with its id.
 */
using LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;

namespace LorvoVel.Shared.Dtos;

public class PartyInDto : PartyDtoBase
{
    public int Id { get; set; }
    public OFACAccountInfoOverrideRequest OFACOverrideRequest { get; set; }
}
