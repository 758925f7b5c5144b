/*
 * Request for the accounts-and-farms report, taken by IReportService.GetAccountsFarmsReport: its
 * condition with the system date and date format, fixed at construction.
 */
namespace LorvoVel.Shared.Services.Report;

public class AccountFarmReport : ReportBase
{
    public AccountFarmReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public AccountFarmReport(DateTime systemDate, string dateFormat, AccountFarmReportCondition condition)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
