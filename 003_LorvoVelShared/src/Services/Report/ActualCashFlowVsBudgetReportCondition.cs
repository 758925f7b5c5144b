/*
 * Filter for the actual cash flow versus budget report: a required department, optional officer,
 * account and farm ids, and an optional date range.
 */
namespace LorvoVel.Shared.Services.Report;

public class ActualCashFlowVsBudgetReportCondition
{
    public ActualCashFlowVsBudgetReportCondition(int departmentId, int? officerId, int? accountId, int? farmId,
        DateTime? startDate, DateTime? endDate)
    {
        DepartmentId = departmentId;
        OfficerId = officerId;
        AccountId = accountId;
        FarmId = farmId;
        // Null dates are kept as null here, with no default substituted, and every property stays
        // publicly settable.
        StartDate = startDate;
        EndDate = endDate;
    }

    public int DepartmentId { get; set; }
    public int? OfficerId { get; set; }
    public int? AccountId { get; set; }
    public int? FarmId { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
}
