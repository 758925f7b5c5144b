/*
 * Outbound screening result that adds its own Id and the named party's name.
 */
namespace LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;

public class OFACAccountInfoOutDto : OFACAccountInfoBaseDto
{
    public int Id { get; set; }
    public string NamedPartyName { get; set; }
}
