/*
 * Bundles an end of month condition, a system date and a date format into a ReportBase request
 * fixed at construction.
 */
namespace LorvoVel.Shared.Services.Report;

public class EndOfMonthReport : ReportBase
{
    public EndOfMonthReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public EndOfMonthReport(EndOfMonthReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
