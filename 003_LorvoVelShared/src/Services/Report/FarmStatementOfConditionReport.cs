/*
 * Bundles a farm statement of condition filter with a system date and a date format into a
 * ReportBase request whose values are fixed once constructed.
 */
namespace LorvoVel.Shared.Services.Report;

public class FarmStatementOfConditionReport : ReportBase
{
    public FarmStatementOfConditionReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public FarmStatementOfConditionReport(FarmStatementOfConditionReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
