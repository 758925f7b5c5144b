/*
 * Immutable filter for the actual cash flow report: a required department, optional officer,
 * account and farm ids, a date range and a monthly flag.
 */
namespace LorvoVel.Shared.Services.Report;

public class ActualCashFlowReportCondition
{
    public ActualCashFlowReportCondition(int departmentId, int? officerId, int? accountId, int? farmId,
        DateTime? beginDate, DateTime? endDate, bool isMonthly)
    {
        DepartmentId = departmentId;
        OfficerId = officerId;
        AccountId = accountId;
        FarmId = farmId;
        // A null begin or end date is stored as DateTime.MinValue, so readers see MinValue rather
        // than null for a missing bound.
        BeginDate = beginDate ?? DateTime.MinValue;
        EndDate = endDate ?? DateTime.MinValue;
        IsMonthly = isMonthly;
    }

    public int DepartmentId { get; }
    public int? OfficerId { get; }
    public int? AccountId { get; }
    public int? FarmId { get; }
    public DateTime BeginDate { get; }
    public DateTime EndDate { get; }
    public bool IsMonthly { get; }
}
