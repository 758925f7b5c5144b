/*
 * Links a named party to an account with a type and notes, and holds a set of owners. Create,
 * update and delete each queue their own event on the inherited DomainEvents, and create and
 * update also queue NamedPartyIsUsedEvent for the current NamedPartyId. For auditing, the
 * department comes from the loaded Account.
 */
using System.Linq;
using LorvoVel.Domain.Entities.Accounts;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Domain.Entities.NamedParties;
using LorvoVel.Domain.Entities.Owners;
using LorvoVel.Domain.Events.InterestedParties;
using LorvoVel.Domain.Events.NamedParty;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.InterestedParties;

public class InterestedParty : DomainEtlEntityBase, IAuditableEntity
{
    public int TypeId { get; set; }
    public InterestedPartyType? Type { get; set; }
    public int AccountId { get; set; }
    public Account? Account { get; set; } = null!;
    public int NamedPartyId { get; set; }
    public NamedParty NamedParty { get; set; } = null!;
    public string? Notes { get; set; }

    private ICollection<Owner> _owners = new HashSet<Owner>();
    /// <summary>
    /// Each read copies the owners into a new read-only list, so a caller's snapshot does not
    /// change after a later SetOwners call. SetOwners itself keeps the passed collection, not a
    /// copy.
    /// </summary>
    public IReadOnlyCollection<Owner> Owners { get => _owners.ToList().AsReadOnly(); }

    public void SetOwners(ICollection<Owner> owners) => _owners = owners;

    public void AddCreatedEvents()
    {
        DomainEvents.Add(new InterestedPartyCreatedEvent(this));
        DomainEvents.Add(new NamedPartyIsUsedEvent(NamedPartyId));
    }

    public void AddUpdatedEvents(InterestedParty original)
    {
        DomainEvents.Add(new InterestedPartyUpdatedEvent(this, original));
        DomainEvents.Add(new NamedPartyIsUsedEvent(NamedPartyId));
    }

    public void AddInterestedPartyDeletedDomainEvent()
    {
        DomainEvents.Add(new InterestedPartyDeletedEvent(this));
    }

    public InterestedParty Clone()
    {
        // MemberwiseClone is shallow, so the clone shares the same NamedParty, Account, Type and
        // owner collection references.
        var clone = (InterestedParty)MemberwiseClone();
        return clone;
    }

    string IAuditableEntity.Name => "InterestedParty";
    /// <summary>
    /// When NamedParty is not loaded, this produces a single space.
    /// </summary>
    string IAuditableEntity.EntityName => $"{NamedParty?.InternalId} {NamedParty?.ShortName}";
    int? IAuditableEntity.AccountId => AccountId;
    int? IAuditableEntity.FarmId => null;
    int? IAuditableEntity.DepartmentId => Account?.DepartmentId;
    int? IAuditableEntity.GLAccountId => null;
    IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
    public ICollection<string>? AdditionalTrackedProperties { get; } = null;
}
