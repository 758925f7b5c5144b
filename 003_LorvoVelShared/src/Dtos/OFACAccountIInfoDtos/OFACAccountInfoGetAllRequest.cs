/*
 * Get-all request whose named party id is set at construction and read-only afterwards.
 */
namespace LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;

public class OFACAccountInfoGetAllRequest(int namedPartyId)
{
    public int NamedPartyId { get; } = namedPartyId;
}
