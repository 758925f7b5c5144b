/*
 * Domain event carrying the deleted farm, set once.
 */
using LorvoVel.Domain.Entities.Farms;

namespace LorvoVel.Domain.Events.Farms;

public class FarmDeletedEvent : IDomainEvent
{
    public FarmDeletedEvent(Farm farm) => Farm = farm;

    public Farm Farm { get; }
}
