/*
 * Holds a farm automatic transactions and cash sweep condition, a system date and a date format as
 * a ReportBase request that is fixed once constructed.
 */
namespace LorvoVel.Shared.Services.Report;

public class FarmAutomaticTransactionsAndCashSweepReport : ReportBase
{
    public FarmAutomaticTransactionsAndCashSweepReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public FarmAutomaticTransactionsAndCashSweepReport(FarmAutomaticTransactionsAndCashSweepReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
