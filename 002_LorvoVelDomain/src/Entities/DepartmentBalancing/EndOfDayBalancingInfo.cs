/*
 * End-of-day totals for automatic fees, manual fees and cash balance, settable only at
 * initialisation.
 */
namespace LorvoVel.Domain.Entities.DepartmentBalancing;

public class EndOfDayBalancingInfo
{
    public decimal TotalAutomaticFees { get; init; }
    public decimal TotalManualFees { get; init; }
    public decimal CashBalance { get; init; }
}
