/*
 * Domain event for an interested party update, holding the current party and the original passed
 * alongside it; neither can be reassigned after construction.
 */
using LorvoVel.Domain.Entities.InterestedParties;

namespace LorvoVel.Domain.Events.InterestedParties;

public class InterestedPartyUpdatedEvent : IDomainEvent
{
    public InterestedPartyUpdatedEvent(InterestedParty interestedParty, InterestedParty original)
    {
        InterestedParty = interestedParty;
        Original = original;
    }

    public InterestedParty InterestedParty { get; }
    public InterestedParty Original { get; }
}
