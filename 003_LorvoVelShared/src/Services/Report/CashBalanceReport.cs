/*
 * Holds a cash balance condition, system date and date format; unlike its siblings, the
 * constructor takes the condition last.
 */
namespace LorvoVel.Shared.Services.Report;

public class CashBalanceReport : ReportBase
{
    public CashBalanceReport(DateTime systemDate, string dateFormat, CashBalanceReportCondition condition)
    {
        SystemDate = systemDate;
        DateFormat = dateFormat;
        Condition = condition;
    }

    public DateTime SystemDate { get; }
    public string DateFormat { get; }
    public CashBalanceReportCondition Condition { get; }
}
