/*
 * Update event for a yield projection. It holds the updated instance and its original state, both
 * read-only, so handlers can compare the two.
 */
using LorvoVel.Domain.Entities.YieldProjections;

namespace LorvoVel.Domain.Events.YieldProjections;

public class YieldProjectionUpdatedEvent : IDomainEvent
{
    public YieldProjectionUpdatedEvent(YieldProjection yieldProjection, YieldProjection original)
    {
        YieldProjection = yieldProjection;
        Original = original;
    }

    public YieldProjection YieldProjection { get; }
    public YieldProjection Original { get; }
}
