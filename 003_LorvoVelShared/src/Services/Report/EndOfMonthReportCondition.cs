/*
 * Settable filter in which both department and officer ids are required ints, not nullable.
 */
namespace LorvoVel.Shared.Services.Report;

public class EndOfMonthReportCondition
{
    public EndOfMonthReportCondition(int departmentId, int officerId)
    {
        DepartmentId = departmentId;
        OfficerId = officerId;
    }

    public int DepartmentId { get; set; }
    public int OfficerId { get; set; }
}
