/*
 * Immutable filter of optional department and officer ids and a required start and end date for
 * fees by account.
 */
namespace LorvoVel.Shared.Services.Report;

public class FeesByAccountCondition
{
    public FeesByAccountCondition(int? departmentId, int? officerId, DateTime startDate, DateTime endDate)
    {
        DepartmentId = departmentId;
        OfficerId = officerId;
        StartDate = startDate;
        EndDate = endDate;
    }

    public int? DepartmentId { get; }
    public int? OfficerId { get; }
    public DateTime StartDate { get; }
    public DateTime EndDate { get; }
}
