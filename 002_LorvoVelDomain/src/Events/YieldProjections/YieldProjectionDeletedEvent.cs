/*
 * Deletion event for a yield projection. It keeps both the projection passed in and its original
 * state, and each is read-only after construction.
 */
using LorvoVel.Domain.Entities.YieldProjections; 

namespace LorvoVel.Domain.Events.YieldProjections;

public class YieldProjectionDeletedEvent : IDomainEvent
{
    public YieldProjectionDeletedEvent(YieldProjection yieldProjection, YieldProjection original)
    {
        YieldProjection = yieldProjection;
        Original = original;
    }

    public YieldProjection YieldProjection { get; }
    public YieldProjection Original { get; }
}
