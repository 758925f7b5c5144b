/*
 * Immutable filter for the farm business analysis cash financial report: optional department,
 * officer, account and farm ids, with a required start and end date that are not checked for
 * order.
 */
namespace LorvoVel.Shared.Services.Report;

public class FarmBusinessAnalysisCashFinancialReportCondition
{
    public FarmBusinessAnalysisCashFinancialReportCondition(int? departmentId, int? officerId, int? accountId, int? farmId, DateTime startDate, DateTime endDate)
    {
        DepartmentId = departmentId;
        OfficerId = officerId;
        AccountId = accountId;
        FarmId = farmId;
        StartDate = startDate;
        EndDate = endDate;
    }

    public int? DepartmentId { get; }
    public int? OfficerId { get; }
    public int? AccountId { get; }
    public int? FarmId { get; }
    public DateTime StartDate { get; }
    public DateTime EndDate { get; }
}
