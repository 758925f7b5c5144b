/*
 * Pending grain sale request: optional department and officer ids plus the system date and date
 * format, posted by GetPendingGrainSalesReport to pending-grain-sales.
 */
namespace LorvoVel.Shared.Services.Report;

public class PendingGrainSalesReportCondition
{
    public PendingGrainSalesReportCondition(int? departmentId, int? officerId)
    {
        DepartmentId = departmentId;
        OfficerId = officerId;
    }

    /// <summary>
    /// Both ids can be null, so a condition built as (null, null) carries no filter value at all.
    /// </summary>
    public int? DepartmentId { get; set; }
    public int? OfficerId { get; set; }
}

public class PendingGrainSalesReport : ReportBase
{
    public PendingGrainSalesReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public PendingGrainSalesReport(PendingGrainSalesReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
