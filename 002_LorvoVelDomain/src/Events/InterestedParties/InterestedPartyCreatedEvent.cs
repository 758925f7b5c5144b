/*
 * Event carrying the newly created interested party, in a settable property that the constructor
 * assigns.
 */
using LorvoVel.Domain.Entities.InterestedParties;

namespace LorvoVel.Domain.Events.InterestedParties;

public class InterestedPartyCreatedEvent : IDomainEvent
{
    public InterestedPartyCreatedEvent(InterestedParty interestedParty) => InterestedParty = interestedParty;
    public InterestedParty InterestedParty { get; set; }
}
