/*
 * Builds the officer inventory request: a condition with a required department id and optional
 * officer, security, account and farm ids, wrapped with the system date and date format.
 * ReportService.GetOfficerInventoryReport posts it to officer-inventory.
 */
namespace LorvoVel.Shared.Services.Report;

public class OfficerInventoryReportCondition
{
    public OfficerInventoryReportCondition(int departmentId, int? officerId, int? securityId, int? accountId,
        int? farmId)
    {
        DepartmentId = departmentId;
        OfficerId = officerId;
        SecurityId = securityId;
        AccountId = accountId;
        FarmId = farmId;
    }

    /// <summary>
    /// DepartmentId is a plain int, so it is always sent; the nullable ids serialize as null when
    /// left out.
    /// </summary>
    public int DepartmentId { get; set; }
    public int? OfficerId { get; set; }
    public int? SecurityId { get; set; }
    public int? AccountId { get; set; }
    public int? FarmId { get; set; }
}

public class OfficerInventoryReport : ReportBase
{
    public OfficerInventoryReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public OfficerInventoryReport(OfficerInventoryReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
