/*
 * Bundles a grain sale summary condition, system date and date format, and also stores the given
 * ReportsOptions in the inherited Options member.
 */
namespace LorvoVel.Shared.Services.Report;

public class GrainSaleSummaryReport: ReportBase
{
    public GrainSaleSummaryReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public GrainSaleSummaryReport(GrainSaleSummaryReportCondition condition, DateTime systemDate, string dateFormat, ReportsOptions options)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
        Options = options;
    }
}
