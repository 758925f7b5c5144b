/*
 * Wraps an ad hoc report condition, system date and date format, and answers whether a given
 * report type was among those selected.
 */
namespace LorvoVel.Shared.Services.Report;

public class AdHocReport : ReportBase
{
    public AdHocReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public AdHocReport(AdHocReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }

    /// <summary>
    /// Uses List.Contains on Condition.SelectedReportTypes, so the answer depends on the list the
    /// caller passed in.
    /// </summary>
    public bool HasSelectedReportType(AdHocReportTypes reportType)
    {
        return Condition.SelectedReportTypes.Contains(reportType);
    }
}
