/*
 * Contract for audited entities: ids of the entity and its owners, a property snapshot, and null
 * defaults for DepartmentId and EntityName.
 */
namespace LorvoVel.Domain.Entities;

public interface IAuditableEntity
{
    int Id { get; }
    string Name { get; }
    int? AccountId { get; }
    int? FarmId { get; }
    int? DepartmentId => null;
    int? GLAccountId { get; }

    IDictionary<string, object> GetDetails();
    ICollection<string> AdditionalTrackedProperties { get; }

    string EntityName => null;
}
