/*
 * Bundles an asset system balancing condition with a system date and a date format in a ReportBase
 * request, each set once by the constructor.
 */
namespace LorvoVel.Shared.Services.Report;

public class AssetSystemBalancingReport : ReportBase
{
    public AssetSystemBalancingReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public AssetSystemBalancingReport(AssetSystemBalancingReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
