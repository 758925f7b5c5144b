/*
 * Settable filter with an optional department, a required start date and an optional end date; a
 * null end is stored as null.
 */
namespace LorvoVel.Shared.Services.Report;

public class FeesByDepartmentReportCondition
{
    public FeesByDepartmentReportCondition(int? departmentId, DateTime startDate, DateTime? endDate)
    {
        DepartmentId = departmentId;
        StartDate = startDate;
        EndDate = endDate;
    }

    public int? DepartmentId { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime? EndDate { get; set; }
}
