/*
 * Records one audit entry: its time, the acting user, the audit type and operation, the object
 * type, a details text and the affected entity's id as a number or a string. It can also carry
 * snapshots of the account, farm, GL account and department involved, and a linked OFAC record. It
 * opts out of domain events through ISuppressDomainEventsBehavior.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.AuditHistories;

public class AuditLogItem : EntityBase, ISuppressDomainEventsBehavior
{
    public AuditLogItem()
    {
    }

    /// <summary>
    /// Copies each argument into its property. Both entity-id parameters default to null, so an
    /// entry can name its entity by a numeric id, a string id or neither.
    /// </summary>
    public AuditLogItem(DateTimeOffset auditDate, int userId, string auditType, string operation, string objectType, string details, int? entityIdInt = null, string entityIdString = null)
    {
        AuditDate = auditDate;
        UserId = userId;
        AuditType = auditType;
        Operation = operation;
        ObjectType = objectType;
        Details = details;
        EntityIdInt = entityIdInt;
        EntityIdString = entityIdString;
    }

    /// <summary>
    /// Runs the main constructor first, then attaches the OFAC record; this constructor leaves
    /// OFACAuditLogItemId unset.
    /// </summary>
    public AuditLogItem(DateTimeOffset auditDate, int userId, string auditType, string operation, string objectType, string details, OFACAuditLogItem ofacAuditLogItem, int? entityIdInt = null, string entityIdString = null)
        : this(auditDate, userId, auditType, operation, objectType, details, entityIdInt, entityIdString)
    {
        OFACAuditLogItem = ofacAuditLogItem;
    }

    public DateTimeOffset AuditDate { get; set; }
    public int? UserId { get; set; }
    public string? UserEmail { get; set; }
    public string? AuditType { get; set; } = null;
    public string? Operation { get; set; } = null;
    public string? ObjectType { get; set; } = null;
    public string? Details { get; set; } = null;
    public int? EntityIdInt { get; set; }
    public string? EntityIdString { get; set; }
    public string? EntityName { get; set; }
    public int? OFACAuditLogItemId { get; set; }
    public OFACAuditLogItem? OFACAuditLogItem { get; set; }

    public AccountLogItem? AccountLogItem { get; set; }

    public FarmLogItem? FarmLogItem { get; set; }
    public GLAccountLogItem? GLAccountLogItem { get; set; }
    public DepartmentLogItem? DepartmentLogItem { get; set; }
}
