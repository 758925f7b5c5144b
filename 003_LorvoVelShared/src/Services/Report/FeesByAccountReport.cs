/*
 * Holds a fees by account condition, a system date and a date format as a ReportBase request fixed
 * at construction.
 */
namespace LorvoVel.Shared.Services.Report;

public class FeesByAccountReport : ReportBase
{
    public FeesByAccountReport(FeesByAccountCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }

    public DateTime SystemDate { get; }
    public string DateFormat { get; }
    public FeesByAccountCondition Condition { get; }
}
