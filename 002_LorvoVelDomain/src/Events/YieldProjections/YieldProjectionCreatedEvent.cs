/*
 * Event carrying a newly created yield projection, in a settable property that the constructor
 * assigns.
 */
using LorvoVel.Domain.Entities.YieldProjections;

namespace LorvoVel.Domain.Events.YieldProjections;

public class YieldProjectionCreatedEvent : IDomainEvent
{
    public YieldProjectionCreatedEvent(YieldProjection yieldProjection) =>
        YieldProjection = yieldProjection;

    public YieldProjection YieldProjection { get; set; }
}
