/*
 * Department snapshot for an audit entry; Clone copies it shallowly.
 */
namespace LorvoVel.Domain.Entities.AuditHistories;
public class DepartmentLogItem
{
    public int DepartmentId { get; set; }
    public string? Name { get; set; }

    public DepartmentLogItem Clone() => (DepartmentLogItem)MemberwiseClone();
}
