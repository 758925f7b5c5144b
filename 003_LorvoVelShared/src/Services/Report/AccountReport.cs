/*
 * Request taken by IReportService.GetAccountsReport: its condition with the system date and date
 * format, all fixed at construction.
 */
namespace LorvoVel.Shared.Services.Report;

public class AccountReport : ReportBase
{
    public AccountReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public AccountReport(AccountReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
