/*
 * Domain event carrying a newly created farm, set once.
 */
using LorvoVel.Domain.Entities.Farms;

namespace LorvoVel.Domain.Events.Farms;

public class FarmCreatedEvent : IDomainEvent
{
    public FarmCreatedEvent(Farm farm) => Farm = farm;

    public Farm Farm { get; }
}
