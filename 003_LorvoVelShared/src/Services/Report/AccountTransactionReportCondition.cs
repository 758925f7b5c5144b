/*
 * Read-only filters of AccountTransactionReport: exactly one department id, unlike the department
 * arrays of the other report conditions, plus an optional account, farm, start date and end date.
 */
namespace LorvoVel.Shared.Services.Report;

public class AccountTransactionReportCondition
{
    public int DepartmentId { get; }
    public int? AccountId { get; }
    public int? FarmId { get; }
    public DateTime? StartDate { get; }
    public DateTime? EndDate { get; }

    public AccountTransactionReportCondition(int departmentId, int? accountId, int? farmId, DateTime? startDate, DateTime? endDate)
    {
        DepartmentId = departmentId;
        AccountId = accountId;
        FarmId = farmId;
        StartDate = startDate;
        EndDate = endDate;
    }
}
