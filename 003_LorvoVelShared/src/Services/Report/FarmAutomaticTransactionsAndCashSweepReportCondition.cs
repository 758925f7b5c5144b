/*
 * Immutable filter of an optional department id and a required posting date for farm automatic
 * transactions and cash sweep.
 */
namespace LorvoVel.Shared.Services.Report;

public class FarmAutomaticTransactionsAndCashSweepReportCondition
{
    public FarmAutomaticTransactionsAndCashSweepReportCondition(int? departmentId, DateTime postingDate)
    {
        DepartmentId = departmentId;
        PostingDate = postingDate;
    }

    public int? DepartmentId { get; }
    public DateTime PostingDate { get; }
}
