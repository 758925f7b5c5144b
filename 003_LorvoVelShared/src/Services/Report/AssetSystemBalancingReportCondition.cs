/*
 * Immutable filter of a required department id and an optional account id for asset system
 * balancing.
 */
namespace LorvoVel.Shared.Services.Report;

public class AssetSystemBalancingReportCondition
{
    public AssetSystemBalancingReportCondition(int departmentId, int? accountId)
    {
        DepartmentId = departmentId;
        AccountId = accountId;
    }

    public int DepartmentId { get; }
    public int? AccountId { get; }
}
