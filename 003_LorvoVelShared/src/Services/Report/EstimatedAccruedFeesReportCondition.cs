/*
 * Filter of optional department and officer ids plus a securities string; the constructor takes a
 * non-nullable string but the property admits null.
 */
namespace LorvoVel.Shared.Services.Report;

public class EstimatedAccruedFeesReportCondition
{
    public EstimatedAccruedFeesReportCondition(int? departmentId, int? officerId, string securities)
    {
        DepartmentId = departmentId;
        OfficerId = officerId;
        Securities = securities;
    }

    public int? DepartmentId { get; set; }
    public int? OfficerId { get; set; }
    public string? Securities { get; set; }
}
