/*
 * Immutable audit log filter: optional department, changing user, officer, account and farm ids, a
 * required start and end date, and maintenance types and actions as strings.
 */
namespace LorvoVel.Shared.Services.Report;

public class AuditLogCondition
{
    public AuditLogCondition(int? departmentId, int? userWhoMadeChange, int? officerId, int? accountId, int? farmId, DateTime startDate, DateTime endDate, string maintenanceTypes, string maintenanceActions)
    {
        DepartmentId = departmentId;
        UserWhoMadeChange = userWhoMadeChange;
        OfficerId = officerId;
        AccountId = accountId;
        FarmId = farmId;
        StartDate = startDate;
        EndDate = endDate;
        // Types and actions are stored as the raw strings given; the constructor neither parses
        // nor checks them.
        MaintenanceTypes = maintenanceTypes;
        MaintenanceActions = maintenanceActions;
    }

    public int? DepartmentId { get; }
    public int? UserWhoMadeChange { get; }
    public int? OfficerId { get; }
    public int? AccountId { get; }
    public int? FarmId { get; }
    public DateTime StartDate { get; }
    public DateTime EndDate { get; }
    public string MaintenanceTypes { get; }
    public string MaintenanceActions { get; }
}
