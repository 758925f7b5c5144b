/*
 * Immutable filter of a required department id plus optional officer and account ids for farm
 * information.
 */
namespace LorvoVel.Shared.Services.Report;

public class FarmInformationCondition
{
    public FarmInformationCondition(int departmentId, int? officerId, int? accountId)
    {
        DepartmentId = departmentId;
        OfficerId = officerId;
        AccountId = accountId;
    }

    public int DepartmentId { get; }
    public int? OfficerId { get; }
    public int? AccountId { get; }
}
