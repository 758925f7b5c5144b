/*
 * Settable filter of optional department, account and farm ids for the farm statement of condition
 * report.
 */
namespace LorvoVel.Shared.Services.Report;

public class FarmStatementOfConditionReportCondition
{
    public FarmStatementOfConditionReportCondition(int? departmentId, int? accountId, int? farmId)
    {
        DepartmentId = departmentId;
        AccountId = accountId;
        FarmId = farmId;
    }

    public int? DepartmentId { get; set; }
    public int? AccountId { get; set; }
    public int? FarmId { get; set; }
}
