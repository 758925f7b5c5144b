/*
 * Records an owner's share in an account: the owner party, ownership portion, type, management
 * capacity and banking details, plus a set of interested parties. Callers raise the created,
 * deleted or updated domain events explicitly. The update event holds both the current owner and
 * an earlier copy, which Clone can supply before edits. OFAC info has private setters, and audit
 * entries are labelled with the account's internal id and short name.
 */
using LorvoVel.Domain.Entities.Accounts;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.InterestedParties;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Domain.Entities.NamedParties;
using LorvoVel.Domain.Events;
using LorvoVel.Domain.Events.Owners;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Owners;

public class Owner : DomainEtlEntityBase, IHasInternalId, IAuditableEntity
{
  /// <summary>
  /// Starts as an empty set, so a new owner's InterestedParties is empty rather than null.
  /// </summary>
  private ICollection<InterestedParty> _interestedParties = new HashSet<InterestedParty>();
  public int AccountId { get; set; }
  public Account Account { get; set; }
  public int OwnerPartyId { get; set; }
  public NamedParty OwnerParty { get; set; }
  public decimal Ownership { get; set; }
  public int TypeId { get; set; }
  public OwnerType Type { get; set; }
  public DateTimeOffset? DateW9Recorded { get; set; }
  public int ManagementCapacityId { get; set; }
  public ManagementCapacity ManagementCapacity { get; set; }
  public bool GrainSaleReport { get; set; }
  public bool DepositDistributions { get; set; }
  public string BankVendorNumber { get; set; }
  public int? BankAccountTypeId { get; set; }
  public BankAccountType BankAccountType { get; set; }
  public string AccountNumber { get; set; }
  public int? OFACAccountInfoId { get; private set; }
  public OFACAccountInfo OFACAccountInfo { get; private set; }

  /// <summary>
  /// Each read copies the backing collection into a new read-only list, so a list already taken
  /// does not show later changes.
  /// </summary>
  public IReadOnlyCollection<InterestedParty> InterestedParties => _interestedParties.ToList().AsReadOnly();

  /// <summary>
  /// Stores the caller's collection as is, with no copy, so later changes the caller makes to it
  /// show up here.
  /// </summary>
  public void SetInterestedParties(ICollection<InterestedParty> interestedParties)
  {
    _interestedParties = interestedParties;
  }

  public void AddOwnerCreatedDomainEvent()
  {
    DomainEvents.Add(new OwnerCreatedEvent(this));
  }

  public void AddOwnerDeletedDomainEvent()
  {
    DomainEvents.Add(new OwnerDeletedEvent(this));
  }

  /// <summary>
  /// Pass the copy taken before editing; the event keeps references to both objects.
  /// </summary>
  public void SetUpdated(Owner original) => DomainEvents.Add(new OwnerUpdatedEvent(this, original));

  public Owner Clone()
  {
    // The clone shares the same interested-party collection object until SetInterestedParties
    // replaces it on one side.
    var clone = (Owner)MemberwiseClone();
    return clone;
  }

  string IAuditableEntity.Name => $"Owner";
  string IAuditableEntity.EntityName => $"{Account?.InternalId} {Account?.ShortName}";
  int? IAuditableEntity.AccountId => AccountId;
  int? IAuditableEntity.FarmId => null;
  int? IAuditableEntity.DepartmentId => Account?.DepartmentId;
  int? IAuditableEntity.GLAccountId => null;

  IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();

  public ICollection<string> AdditionalTrackedProperties { get; } = null;
}
