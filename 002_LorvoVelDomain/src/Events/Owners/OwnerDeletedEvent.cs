/*
 * Event carrying the owner that was deleted, in a settable property.
 */
using LorvoVel.Domain.Entities.Owners;

namespace LorvoVel.Domain.Events.Owners;

public class OwnerDeletedEvent : IDomainEvent
{
    public OwnerDeletedEvent(Owner owner) =>
        Owner = owner;
    
    public Owner Owner { get; set; }
}
