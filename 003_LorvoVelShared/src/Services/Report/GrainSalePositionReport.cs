/*
 * ReportBase request holding only a grain sale position condition, with no date or format.
 */
namespace LorvoVel.Shared.Services.Report;

public class GrainSalePositionReport : ReportBase
{
    public GrainSalePositionReport(GrainSalePositionCondition condition)
    {
        Condition = condition;
    }

    public GrainSalePositionCondition Condition { get; }
}
