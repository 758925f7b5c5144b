/*
 * Request taken by IReportService.GetAccountTransactionReport: the condition with the system date
 * and date format, set once in the constructor.
 */
namespace LorvoVel.Shared.Services.Report;

public class AccountTransactionReport : ReportBase
{
    public AccountTransactionReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public AccountTransactionReport(AccountTransactionReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
