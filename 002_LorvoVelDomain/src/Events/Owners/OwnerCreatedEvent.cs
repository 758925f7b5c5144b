/*
 * Event carrying the owner that was created, in a settable property.
 */
using LorvoVel.Domain.Entities.Owners;

namespace LorvoVel.Domain.Events.Owners;

public class OwnerCreatedEvent : IDomainEvent
{
    public OwnerCreatedEvent(Owner owner) =>
        Owner = owner;
    
    public Owner Owner { get; set; }
}
