/*
 * Holds only a required department id, settable after construction.
 */
namespace LorvoVel.Shared.Services.Report;

public class AssetBalancingReportCondition
{
    public AssetBalancingReportCondition(int departmentId)
    {
        DepartmentId = departmentId;
    }

    public int DepartmentId { get; set; }
}
