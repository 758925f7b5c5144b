/*
 * Pairs one message string with a list of outbound screening results.
 */
using System.Collections.Generic;

namespace LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;

public class OFACAccountInfoOutWithMessageDto
{
    public string Message { get; set; }
    public List<OFACAccountInfoOutDto> OfacAccountInfos { get; set; }
}
