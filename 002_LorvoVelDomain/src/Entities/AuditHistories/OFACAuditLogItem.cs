/*
 * Records one OFAC audit result for an account, a farm or both: when it ran, whether it errored,
 * its details and any error message. Like AuditLogItem, it suppresses domain events, and an
 * AuditLogItem can reference one.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.AuditHistories;
public class OFACAuditLogItem : EntityBase, ISuppressDomainEventsBehavior
{
    public OFACAuditLogItem(DateTimeOffset auditDate, int? accountId, int? farmId, bool error, string details, string errorMessage)
    {
        AuditDate = auditDate;
        AccountId = accountId;
        FarmId = farmId;
        Error = error;
        Details = details;
        ErrorMessage = errorMessage;
    }

    public DateTimeOffset AuditDate { get; set; }
    public int? AccountId { get; set; }
    public int? FarmId { get; set; }
    public bool Error { get; set; }
    public string? Details { get; set; }
    public string? ErrorMessage { get; set; }
}
