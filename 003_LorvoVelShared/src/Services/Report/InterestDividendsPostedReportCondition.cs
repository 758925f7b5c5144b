/*
 * Settable filter of optional department and officer ids, a required start and end date, and the
 * IsDiscReport flag, which the constructor takes as its last argument.
 */
namespace LorvoVel.Shared.Services.Report;

public class InterestDividendsPostedReportCondition
{
    public InterestDividendsPostedReportCondition(int? departmentId, int? officerId, DateTime startDate, DateTime endDate, bool isDiscReport)
    {
        DepartmentId = departmentId;
        OfficerId = officerId;
        StartDate = startDate;
        EndDate = endDate;
        IsDiscReport = isDiscReport;
    }

    public int? DepartmentId { get; set; }
    public int? OfficerId { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public bool IsDiscReport { get; set; }
}
