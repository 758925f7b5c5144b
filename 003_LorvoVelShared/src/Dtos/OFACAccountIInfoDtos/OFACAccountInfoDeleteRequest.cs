/*
 * Delete request that carries a single integer Key and nothing else.
 */
namespace LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;

public class OFACAccountInfoDeleteRequest
{
    public int Key { get; set; }
}
