/*
 * Bundles a fees by department condition with a system date and a date format in a ReportBase
 * request whose values are set once by its constructor.
 */
namespace LorvoVel.Shared.Services.Report;

public class FeesByDepartmentReport : ReportBase
{
    public FeesByDepartmentReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public FeesByDepartmentReport(FeesByDepartmentReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
