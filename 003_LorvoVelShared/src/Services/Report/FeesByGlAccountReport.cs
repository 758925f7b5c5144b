/*
 * Holds a fees by GL account condition, system date and date format; its constructor takes the
 * system date first and the condition last.
 */
namespace LorvoVel.Shared.Services.Report;

public class FeesByGlAccountReport : ReportBase
{
    public FeesByGlAccountReport(DateTime systemDate, string dateFormat, FeesByGlAccountCondition condition)
    {
        SystemDate = systemDate;
        DateFormat = dateFormat;
        Condition = condition;
    }

    public DateTime SystemDate { get; }
    public string DateFormat { get; }
    public FeesByGlAccountCondition Condition { get; }
}
