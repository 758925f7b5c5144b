/*
 * Domain event carrying the interested party being deleted; unlike in the update event, its
 * property has a public setter.
 */
using LorvoVel.Domain.Entities.InterestedParties;

namespace LorvoVel.Domain.Events.InterestedParties;

public class InterestedPartyDeletedEvent : IDomainEvent
{
    public InterestedPartyDeletedEvent(InterestedParty interestedParty) => InterestedParty = interestedParty;

    public InterestedParty InterestedParty { get; set; }
}
