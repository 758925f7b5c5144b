/*
 * Immutable grain settlement filter: commitment ids in one string, a required department and
 * security, and optional officer, account and farm ids.
 */
namespace LorvoVel.Shared.Services.Report;

public class GrainSettlementCondition
{
    public GrainSettlementCondition(string commitmentIds, int departmentId, int securityId,
        int? officerId, int? accountId, int? farmId)
    {
        // The commitment ids arrive as a single string and are stored unparsed; splitting or
        // validating them happens wherever the condition is read.
        CommitmentIds = commitmentIds;
        DepartmentId = departmentId;
        SecurityId = securityId;
        OfficerId = officerId;
        AccountId = accountId;
        FarmId = farmId;
    }

    public string CommitmentIds { get; }
    public int DepartmentId { get; }
    public int SecurityId { get; }
    public int? OfficerId { get; }
    public int? AccountId { get; }
    public int? FarmId { get; }
}
