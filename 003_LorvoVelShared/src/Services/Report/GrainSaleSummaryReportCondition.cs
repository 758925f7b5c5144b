/*
 * Mutable filter with no constructor: optional department, security and officer, a summary type
 * and an optional percentage to sell.
 */
namespace LorvoVel.Shared.Services.Report;

public class GrainSaleSummaryReportCondition
{
    public int? DepartmentId { get; set; }
    public int? SecurityId { get; set; }
    public int? OfficerId { get; set; }
    public GrainSaleSummaryReportType Type { get; set; }
    public decimal? PercentageToSell { get; set; }
}
