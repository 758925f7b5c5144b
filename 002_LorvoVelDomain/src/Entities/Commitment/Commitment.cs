/*
 * Records a sale commitment of bushels at a price for a farm and security. It names an elevator, a
 * delivery party and an optional location party, and carries sale, delivery and pay dates. Every
 * field has a public setter, and Update overwrites all ten at once. Callers queue created, updated
 * or deleted events into the inherited DomainEvents list. Auditing reads the account and
 * department through the Farm navigation.
 */
using System;
using System.Collections.Generic;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Farms;
using LorvoVel.Domain.Entities.NamedParties;
using LorvoVel.Domain.Entities.Securities;
using LorvoVel.Domain.Events.Commitments;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Commitment;

public class Commitment : DomainEtlEntityBase, IAuditableEntity
{
    public ICollection<string>? AdditionalTrackedProperties { get; } = null;

    public Commitment(int farmId,
                      int securityId,
                      int elevatorId,
                      int deliveryLocationId,
                      int? locationId,
                      decimal bushels,
                      decimal price,
                      DateTime saleDate,
                      DateTime deliveryMonth,
                      DateTime payDate)
    {
        FarmId = farmId;
        SecurityId = securityId;
        ElevatorId = elevatorId;
        DeliveryLocationId = deliveryLocationId;
        LocationId = locationId;
        Bushels = bushels;
        Price = price;
        SaleDate = saleDate;
        DeliveryMonth = deliveryMonth;
        PayDate = payDate;
    }

    /// <summary>
    /// Leaves all ten fields at their defaults until they are set through the public setters or
    /// Update.
    /// </summary>
    public Commitment()
    {
    }

    public int FarmId { get; set; }
    public Farm? Farm { get; set; }

    public int SecurityId { get; set; }
    public Security? Security { get; set; }

    public int ElevatorId { get; set; }
    public NamedParty? Elevator { get; set; }

    public int DeliveryLocationId { get; set; }
    public NamedParty? DeliveryLocation { get; set; }

    public int? LocationId { get; set; }
    public NamedParty? Location { get; set; }

    public decimal Bushels { get; set; }
    public decimal Price { get; set; }
    public DateTime SaleDate { get; set; }
    public DateTime DeliveryMonth { get; set; }
    public DateTime PayDate { get; set; }

    /// <summary>
    /// Replaces every field, including the nullable LocationId, so a caller that wants to keep a
    /// value must pass its current value back.
    /// </summary>
    public void Update(int farmId,
                       int securityId,
                       int elevatorId,
                       int deliveryLocationId,
                       int? locationId,
                       decimal bushels,
                       decimal price,
                       DateTime saleDate,
                       DateTime deliveryMonth,
                       DateTime payDate)
    {
        FarmId = farmId;
        SecurityId = securityId;
        ElevatorId = elevatorId;
        DeliveryLocationId = deliveryLocationId;
        LocationId = locationId;
        Bushels = bushels;
        Price = price;
        SaleDate = saleDate;
        DeliveryMonth = deliveryMonth;
        PayDate = payDate;
    }

    public void AddCommitmentCreatedDomainEvent()
    {
        DomainEvents.Add(new CommitmentCreatedEvent(this));
    }

    /// <summary>
    /// The original should be a separate instance captured before Update runs, such as a Clone.
    /// Passing this same instance would give the event two references to the same current values.
    /// </summary>
    public void AddCommitmentUpdatedDomainEvent(Commitment original)
    {
        DomainEvents.Add(new CommitmentUpdatedEvent(this, original));
    }

    public void AddCommitmentDeletedDomainEvent()
    {
        DomainEvents.Add(new CommitmentDeletedEvent(this));
    }
    
    string IAuditableEntity.Name => "Commitment";
    /// <summary>
    /// Null when Farm is not loaded, even though FarmId has a value.
    /// </summary>
    int? IAuditableEntity.AccountId => Farm?.AccountId;
    int? IAuditableEntity.FarmId => FarmId;
    int? IAuditableEntity.DepartmentId => Farm?.DepartmentId;
    int? IAuditableEntity.GLAccountId => null;
   
    /// <summary>
    /// Audit details are the entity's primitive properties, gathered by the shared extension.
    /// </summary>
    IDictionary<string, dynamic?> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
}
