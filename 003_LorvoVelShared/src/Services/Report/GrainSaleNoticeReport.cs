/*
 * ReportBase request holding only a grain sale notice condition, with no system date or format.
 */
namespace LorvoVel.Shared.Services.Report;

public class GrainSaleNoticeReport : ReportBase
{
    public GrainSaleNoticeReport(GrainSaleNoticeCondition condition)
    {
        Condition = condition;
    }

    public GrainSaleNoticeCondition Condition { get; }
}
