/*
 * Bundles a farm business analysis cash financial condition with a system date and a date format
 * in a ReportBase request set once by its constructor.
 */
namespace LorvoVel.Shared.Services.Report;

public class FarmBusinessAnalysisCashFinancialReport : ReportBase
{
    public FarmBusinessAnalysisCashFinancialReportCondition Condition { get; }
    public DateTime SystemDate { get; }
    public string DateFormat { get; }

    public FarmBusinessAnalysisCashFinancialReport(FarmBusinessAnalysisCashFinancialReportCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }
}
