/*
 * Pairs an interest and dividends posted condition with a system date and a date format in a
 * ReportBase request that is fixed once constructed.
 */
namespace LorvoVel.Shared.Services.Report;

public class InterestDividendsPostedReport : ReportBase
{
    public InterestDividendsPostedReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public InterestDividendsPostedReport(InterestDividendsPostedReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
