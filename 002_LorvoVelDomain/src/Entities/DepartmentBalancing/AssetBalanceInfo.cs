/*
 * Init-only holder pairing the net change in units and cost with the resulting total units and
 * total cost.
 */
namespace LorvoVel.Domain.Entities.DepartmentBalancing;

public class AssetBalanceInfo
{
    public decimal NetChangeUnits { get; init; }
    
    public decimal NetChangeCost { get; init; }
    
    public decimal TotalUnits { get; init; }
    
    public decimal TotalCost { get; init; }
}
