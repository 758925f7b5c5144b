/*
 * Carries an actual cash flow condition, a system date and a date format together as one
 * ReportBase request, all fixed once the constructor sets them.
 */
namespace LorvoVel.Shared.Services.Report;

public class ActualCashFlowReport : ReportBase
{
    public ActualCashFlowReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public ActualCashFlowReport(ActualCashFlowReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
