/*
 * Pairs an ActualCashFlowVsBudgetReportCondition with a system date and a date format in a
 * ReportBase request whose values are fixed at construction.
 */
namespace LorvoVel.Shared.Services.Report;

public class ActualCashFlowVsBudgetReport : ReportBase
{
    public ActualCashFlowVsBudgetReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public ActualCashFlowVsBudgetReport(ActualCashFlowVsBudgetReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
