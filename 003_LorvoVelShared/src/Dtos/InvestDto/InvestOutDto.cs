/*
 * Outbound investment shape that adds total acres and total value.
 */
namespace LorvoVel.Shared.Dtos.InvestDto;

public class InvestOutDto : InvestBaseDto
{
    public decimal TotalAcres { get; set; }
    public decimal TotalValue { get; set; }
}
