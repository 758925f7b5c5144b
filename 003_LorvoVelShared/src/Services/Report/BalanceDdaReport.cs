/*
 * Holds a BalanceDdaReportCondition, a system date and a date format as a ReportBase request set
 * once by the constructor.
 */
namespace LorvoVel.Shared.Services.Report;

public class BalanceDdaReport : ReportBase
{
    public BalanceDdaReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public BalanceDdaReport(BalanceDdaReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
