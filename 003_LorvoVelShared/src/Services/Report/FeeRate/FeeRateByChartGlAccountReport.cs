/*
 * Request body that ReportService posts to fee-rate-by-chart/gl-account; it shares one overloaded
 * method name with the account-farm report, and its type picks the endpoint.
 */
namespace LorvoVel.Shared.Services.Report.FeeRate;

public class FeeRateByChartGlAccountReport : ReportBase
{
    public FeeRateByChartGlAccountReport(DateTime systemDate, string dateFormat, FeeRateByChartGlAccountCondition condition)
    {
        SystemDate = systemDate;
        DateFormat = dateFormat;
        Condition = condition;
    }

    public DateTime SystemDate { get; }
    public string DateFormat { get; }
    public FeeRateByChartGlAccountCondition Condition { get; }
}
