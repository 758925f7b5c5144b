/*
 * Holds an asset balancing condition, a system date and a date format as a ReportBase request that
 * cannot change after construction.
 */
namespace LorvoVel.Shared.Services.Report;

public class AssetBalancingReport : ReportBase
{
    public AssetBalancingReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public AssetBalancingReport(AssetBalancingReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
