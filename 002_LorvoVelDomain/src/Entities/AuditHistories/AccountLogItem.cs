/*
 * Snapshot of an account for an audit entry; Clone returns a shallow memberwise copy.
 */
namespace LorvoVel.Domain.Entities.AuditHistories;

public class AccountLogItem
{
    public int AccountId { get; set; }
    public string? ShortName { get; set; }
    public string InternalId { get; set; }

    public AccountLogItem Clone() => (AccountLogItem)MemberwiseClone();
}
