/*
 * Pairs a cash sweep transaction detail condition with a system date and a date format in a
 * ReportBase request whose values are set only by the constructor.
 */
namespace LorvoVel.Shared.Services.Report;

public class CashSweepTransactionDetailReport : ReportBase
{
    public CashSweepTransactionDetailReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public CashSweepTransactionDetailReport(CashSweepTransactionDetailReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
