/*
 * Owner update event that holds both the updated owner and its original state, so handlers can
 * compare the two.
 */
using LorvoVel.Domain.Entities.Owners;

namespace LorvoVel.Domain.Events.Owners
{
    public class OwnerUpdatedEvent : IDomainEvent
    {
        public OwnerUpdatedEvent(Owner owner, Owner original)
        {
            Owner = owner;
            Original = original;
        }

        public Owner Owner { get; }
        public Owner Original { get; }
    }
}
