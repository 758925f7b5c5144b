/*
 * Pairs an asset trial condition with a system date and a date format inside a read-only
 * ReportBase request.
 */
namespace LorvoVel.Shared.Services.Report;

public class AssetTrialReport : ReportBase
{
    public AssetTrialReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public AssetTrialReport(AssetTrialReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
