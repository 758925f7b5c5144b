/*
 * Extends the investment record with the farm's total acres.
 */
namespace LorvoVel.Shared.Dtos.Invest;

public class InvestOutDto : InvestDto
{
    public decimal TotalAcres { get; set; }
}
