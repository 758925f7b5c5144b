/*
 * Domain event for a farm update, holding the current farm and the original, both read-only.
 */
using LorvoVel.Domain.Entities.Farms;

namespace LorvoVel.Domain.Events.Farms;

public class FarmUpdatedEvent : IDomainEvent
{
    public FarmUpdatedEvent(Farm farm, Farm original)
    {
        Farm = farm;
        Original = original;
    }

    public Farm Farm { get; }
    public Farm Original { get; }
}
