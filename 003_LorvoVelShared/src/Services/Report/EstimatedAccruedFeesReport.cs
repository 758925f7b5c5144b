/*
 * Bundles the estimated accrued fees condition, system date and date format, and also stores the
 * given ReportsOptions in Options, a member this class inherits.
 */
namespace LorvoVel.Shared.Services.Report;

public class EstimatedAccruedFeesReport : ReportBase
{
    public EstimatedAccruedFeesReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public EstimatedAccruedFeesReport(EstimatedAccruedFeesReportCondition condition, DateTime systemDate, string dateFormat,
        ReportsOptions options)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
        Options = options;
    }
}
