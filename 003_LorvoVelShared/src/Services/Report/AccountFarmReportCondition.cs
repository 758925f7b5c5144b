/*
 * Read-only filters of AccountFarmReport: the departments, optional officer, account, farm and
 * account type ids, and whether to sort by farm officer. Every value is set once by the
 * constructor.
 */
namespace LorvoVel.Shared.Services.Report;

public class AccountFarmReportCondition
{
    public ReportDepartment[] Departments { get; }
    public int? OfficerId { get; }
    public int? AccountId { get; }
    public int? FarmId { get; }
    public bool SortByFarmOfficer { get; }
    public int? AccountType { get; }

    public AccountFarmReportCondition(ReportDepartment[] departments, int? officerId, int? accountId, int? farmId, bool sortByFarmOfficer, int? accountType)
    {
        Departments = departments;
        OfficerId = officerId;
        AccountId = accountId;
        FarmId = farmId;
        SortByFarmOfficer = sortByFarmOfficer;
        AccountType = accountType;
    }
}
