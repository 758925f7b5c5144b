/*
 * Pairs a farm transaction condition with a system date and a date format in a ReportBase request
 * that the constructor fixes.
 */
namespace LorvoVel.Shared.Services.Report;

public class FarmTransactionReport : ReportBase
{
    public FarmTransactionReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public FarmTransactionReport(FarmTransactionReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
