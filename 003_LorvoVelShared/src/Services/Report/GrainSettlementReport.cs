/*
 * Holds a grain settlement condition, a system date and a date format as a ReportBase request set
 * once by the constructor.
 */
namespace LorvoVel.Shared.Services.Report;

public class GrainSettlementReport : ReportBase
{
    public GrainSettlementReport(GrainSettlementCondition condition, DateTime systemDate, string dateFormat)
    {
        Condition = condition;
        SystemDate = systemDate;
        DateFormat = dateFormat;
    }

    public DateTime SystemDate { get; }
    public string DateFormat { get; }
    public GrainSettlementCondition Condition { get; }
}
