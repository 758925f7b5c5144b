/*
 * Mutable ReportBase request with optional officer, farm class, account, farm and department ids
 * and no constructor.
 */
namespace LorvoVel.Shared.Services.Report;

public class InvestmentReturnAnalysisReport : ReportBase
{
    public int? OfficerId { get; set; }
    public int? FarmClassId { get; set; }
    public int? AccountId { get; set; }
    public int? FarmId { get; set; }
    public int? DepartmentId { get; set; }
}
