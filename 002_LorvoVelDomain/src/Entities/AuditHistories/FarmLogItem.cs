/*
 * Farm snapshot for an audit entry; Clone returns a shallow memberwise copy.
 */
namespace LorvoVel.Domain.Entities.AuditHistories;

public class FarmLogItem
{
    public int FarmId { get; set; }
    public string? ShortName { get; set; }
    public string InternalId { get; set; }

    public FarmLogItem Clone() => (FarmLogItem)MemberwiseClone();
}
