/*
 * Inbound investment payload with exactly the members of InvestBaseDto.
 */
namespace LorvoVel.Shared.Dtos.InvestDto;

public class InvestInDto : InvestBaseDto
{
}
