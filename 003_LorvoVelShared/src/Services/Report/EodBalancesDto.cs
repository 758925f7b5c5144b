/*
 * Mutable ReportBase request of an optional department id and a system date.
 */
namespace LorvoVel.Shared.Services.Report;

public class EodBalancesDto: ReportBase
{
    public int? DepartmentId { get; set; }
    public DateTime SystemDate { get; set; }
}
