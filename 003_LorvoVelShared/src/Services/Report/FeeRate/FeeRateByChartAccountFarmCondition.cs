/*
 * Filter for the account-and-farm fee-rate-by-chart report: a department array plus optional
 * account and farm ids, all fixed at construction.
 */
namespace LorvoVel.Shared.Services.Report.FeeRate;

public class FeeRateByChartAccountFarmCondition
{
    public FeeRateByChartAccountFarmCondition(ReportDepartment[] departments, int? accountId, int? farmId)
    {
        Departments = departments;
        AccountId = accountId;
        FarmId = farmId;
    }

    public ReportDepartment[] Departments { get; }
    public int? AccountId { get; }
    public int? FarmId { get; }
}
