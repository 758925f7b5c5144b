/*
 * Models the operating arrangement between a farm and an optional named party, including its share
 * percentage, lease dates and renewal terms. The public constructor and Update change the state
 * and record domain events for handlers to consume. Those events are the created or updated event
 * plus a NamedPartyIsUsedEvent whenever a party is involved. Deletion raises an event only when a
 * caller invokes AddDeleteEvent. For auditing, the entity draws its account, farm and department
 * ids, and its display name, from the linked Farm.
 */
using LorvoVel.Domain.Entities.Accounts;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Domain.Extensions;
using LorvoVel.Domain.Events.FarmOperators;
using FarmEntity = LorvoVel.Domain.Entities.Farms.Farm;
using NamedParty = LorvoVel.Domain.Entities.NamedParties.NamedParty;
using LorvoVel.Shared.Extensions;
using LorvoVel.Domain.Events.NamedParty;

namespace LorvoVel.Domain.Entities.FarmOperators;

public class FarmOperator : DomainEtlEntityBase, IHasInternalId, IHasFarmEntity, IAuditableEntity
{
    public FarmOperator(FarmEntity farm, int? partyId, int arrangementCodeId, bool primaryOperator, decimal operatorPercent, DateTime? cycleDate, DateTime dateLeaseSigned, bool? automaticRenewable, DateTime? leaseRenewalDate, string? notes)
    {
        Farm = farm;
        PartyId = partyId;
        ArrangementCodeId = arrangementCodeId;
        PrimaryOperator = primaryOperator;
        OperatorPercent = operatorPercent;
        CycleDate = cycleDate;
        DateLeaseSigned = dateLeaseSigned;
        AutomaticRenewable = automaticRenewable;
        LeaseRenewalDate = leaseRenewalDate;
        Notes = notes;
        // The constructor raises the created event, so handlers receive
        // FarmOperatorCreatedEvent for a new operator.
        AddCreatedEvent();
        // A party-less operator gets no NamedPartyIsUsedEvent, because there is no id to report.
        if (PartyId.HasValue)
        {
            DomainEvents.Add(new NamedPartyIsUsedEvent(PartyId.Value));
        }
    }
    
    /// <summary>
    /// This constructor raises no events, so an instance built through it never carries a created
    /// event.
    /// </summary>
    private FarmOperator() { }

    public ArrangementCode ArrangementCode { get; private set; } = default!;
    public bool PrimaryOperator { get; private set; }
    public decimal OperatorPercent { get; private set; }
    public DateTime? CycleDate { get; private set; }
    public DateTime DateLeaseSigned { get; private set; }
    public bool? AutomaticRenewable { get; private set; }
    public DateTime? LeaseRenewalDate { get; private set; }
    public string? Notes { get; private set; }
    
    /// <summary>
    /// The constructor sets only this id, while Update assigns the ArrangementCode navigation
    /// instead.
    /// </summary>
    public int ArrangementCodeId { get; private set; }
    public FarmEntity Farm { get; private set; } = default!;
    public NamedParty Party { get; private set; } = default!;
    /// <summary>
    /// Unlike the other members, PartyId has a public setter, so it can change without any event
    /// being raised.
    /// </summary>
    public int? PartyId { get; set; }

    public int? OFACAccountInfoId { get; private set; }
    public OFACAccountInfo? OFACAccountInfo { get; private set; }

    /// <summary>
    /// Unlike the constructor, Update requires a non-null partyId, so it always adds
    /// NamedPartyIsUsedEvent after the updated event.
    /// </summary>
    public void Update(FarmEntity farm, int partyId, ArrangementCode arrangementCode, bool primaryOperator, decimal operatorPercent, DateTime? cycleDate, DateTime dateLeaseSigned, bool? automaticRenewable, DateTime? leaseRenewalDate, string? notes)
    {
        // The clone has to be taken before any assignment, so that the updated event carries the
        // pre-change state alongside the new one.
        var originalFarmOperator = this.Clone();
        Farm = farm;
        PartyId = partyId;
        ArrangementCode = arrangementCode;
        PrimaryOperator = primaryOperator;
        OperatorPercent = operatorPercent;
        CycleDate = cycleDate;
        DateLeaseSigned = dateLeaseSigned;
        AutomaticRenewable = automaticRenewable;
        LeaseRenewalDate = leaseRenewalDate;
        Notes = notes;
        AddUpdatedEvent(originalFarmOperator);

        DomainEvents.Add(new NamedPartyIsUsedEvent(partyId));
    }
    #region Methods

    public void AddCreatedEvent() => DomainEvents.Add(new FarmOperatorCreatedEvent(this));
    public void AddUpdatedEvent(FarmOperator original) => DomainEvents.Add(new FarmOperatorUpdatedEvent(this, original));
    /// <summary>
    /// Nothing in the entity calls this method, so callers must invoke it before removal if
    /// handlers are to see a deleted event.
    /// </summary>
    public void AddDeleteEvent() => DomainEvents.Add(new FarmOperatorDeletedEvent(this));
    #endregion

    /// <summary>
    /// Reassigns the farm silently, with no updated event and no clone of the prior state.
    /// </summary>
    public void SetFarm(FarmEntity farm)
    {
        Farm = farm;
    }

    string IAuditableEntity.Name => nameof(FarmOperator);
    /// <summary>
    /// The null-conditional chain yields empty segments when Farm or Account is not loaded, so the
    /// name can come out as a bare space.
    /// </summary>
    string IAuditableEntity.EntityName => $"{Farm?.Account?.InternalId} {Farm?.Account?.ShortName}";
    int? IAuditableEntity.AccountId => Farm?.AccountId;
    int? IAuditableEntity.FarmId => Farm?.Id;
    /// <summary>
    /// These ids read null until Farm is set.
    /// </summary>
    int? IAuditableEntity.DepartmentId => Farm?.DepartmentId;
    int? IAuditableEntity.GLAccountId { get; }
    IDictionary<string, object?> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
    public ICollection<string>? AdditionalTrackedProperties { get; } = default!;
}
