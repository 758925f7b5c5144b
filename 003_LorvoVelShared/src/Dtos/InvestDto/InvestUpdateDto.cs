/*
 * Update payload for an investment record with only the base members.
 */
namespace LorvoVel.Shared.Dtos.InvestDto;

public class InvestUpdateDto : InvestBaseDto
{
}
