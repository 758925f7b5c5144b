/*
 * Bundles an audit log condition, a system date and a date format into a ReportBase request fixed
 * at construction.
 */
namespace LorvoVel.Shared.Services.Report;

public class AuditLogReport : ReportBase
{
    public AuditLogReport(AuditLogCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }

    public DateTime SystemDate { get; }
    public string DateFormat { get; }
    public AuditLogCondition Condition { get; }
}
