/*
 * The constructor sets only an optional department; account, security, security type and active
 * filters start null and are set afterwards.
 */
namespace LorvoVel.Shared.Services.Report;

public class AssetTrialReportCondition
{
    public AssetTrialReportCondition(int? departmentId)
    {
        DepartmentId = departmentId;
    }

    public int? DepartmentId { get; set; }
    public int? AccountId { get; set; }
    public int? SecurityId { get; set; }
    public int? SecurityTypeId { get; set; }
    public bool? IsActive { get; set; }
}
