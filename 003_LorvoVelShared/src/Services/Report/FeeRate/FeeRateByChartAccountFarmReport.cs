/*
 * Request body for the account-and-farm fee-rate-by-chart report, which ReportService posts to
 * fee-rate-by-chart/account-farm along with the system date and date format string.
 */
namespace LorvoVel.Shared.Services.Report.FeeRate;

public class FeeRateByChartAccountFarmReport : ReportBase
{
    public FeeRateByChartAccountFarmReport(DateTime systemDate, string dateFormat, FeeRateByChartAccountFarmCondition condition)
    {
        SystemDate = systemDate;
        DateFormat = dateFormat;
        Condition = condition;
    }

    public DateTime SystemDate { get; }
    public string DateFormat { get; }
    public FeeRateByChartAccountFarmCondition Condition { get; }
}
