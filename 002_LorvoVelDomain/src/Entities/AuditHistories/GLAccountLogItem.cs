/*
 * GL account snapshot for an audit entry, with a numeric internal id; Clone copies it shallowly.
 */
namespace LorvoVel.Domain.Entities.AuditHistories;
public class GLAccountLogItem
{
    public int GLAccountId { get; set; }
    public string? ShortName { get; set; }
    public int InternalId { get; set; }

    public GLAccountLogItem Clone() => (GLAccountLogItem)MemberwiseClone();
}
