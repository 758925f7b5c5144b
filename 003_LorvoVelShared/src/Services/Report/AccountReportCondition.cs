/*
 * Read-only filters of AccountReport: departments, an optional officer id and a date range whose
 * start may be null while the end always has a value.
 */
namespace LorvoVel.Shared.Services.Report;

public class AccountReportCondition
{
    public ReportDepartment[] Departments { get; }
    public int? OfficerId { get; }
    public DateTime? StartDate { get; }
    public DateTime EndDate { get; }

    public AccountReportCondition(ReportDepartment[] departments, int? officerId, DateTime? startDate, DateTime endDate)
    {
        Departments = departments;
        OfficerId = officerId;
        StartDate = startDate;
        EndDate = endDate;
    }
}
