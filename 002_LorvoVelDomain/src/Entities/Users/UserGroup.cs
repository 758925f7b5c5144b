/*
 * Holds a named user group with its list of permissions and the users and ticklers linked to it.
 * The backing sets are private and are exposed as read-only snapshots copied on each read, so
 * membership cannot be changed through Users or Ticklers. The audit interface reports the type as
 * UserGroup and uses the group's Name as the entity name.
 */
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Ticklers;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Users;

public class UserGroup : DomainEtlEntityBase, IAuditableEntity
{
    public List<Permission> Permissions { get; set; } = new();
    private readonly ICollection<User> _users = new HashSet<User>();
    public ICollection<string> AdditionalTrackedProperties { get; }
    private readonly ICollection<Tickler> _ticklers = new HashSet<Tickler>();

    public UserGroup(string name)
    {
        Name = name;
    }

    private UserGroup()
    {
    }

    public string Name { get; set; }

    public IReadOnlyCollection<User> Users => _users.ToList().AsReadOnly();
    public IReadOnlyCollection<Tickler> Ticklers => _ticklers.ToList().AsReadOnly();

    #region IAuditableEntity

    string IAuditableEntity.Name => "UserGroup";
    string IAuditableEntity.EntityName => Name;
    int? IAuditableEntity.AccountId => null;
    int? IAuditableEntity.FarmId => null;
    int? IAuditableEntity.GLAccountId => null;

    IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();

    #endregion
}
