/*
 * The asset side of a department's balancing: yesterday's units and cost, each security's, today's
 * miscellaneous activity and the current totals.
 */
namespace LorvoVel.Shared.Dtos.DepartmentBalancing;

public class DepartmentAssetBalanceDto
{
    public decimal? YesterdayUnits { get; set; }
    public decimal YesterdayCost { get; set; }
    public List<SecurityAssetBalanceDto> Securities { get; set; } = new();
    public decimal? TodayMiscUnits { get; set; }
    public decimal TodayMiscCost { get; set; }
    public decimal? CurrentUnits { get; set; }
    public decimal CurrentCost { get; set; }
}

public class SecurityAssetBalanceDto
{
    public string SecurityName { get; set; }
    public decimal? Units { get; set; }
    public decimal Cost { get; set; }
}
