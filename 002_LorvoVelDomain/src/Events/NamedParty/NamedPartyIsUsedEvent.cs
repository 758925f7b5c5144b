/*
 * Event carrying only the id of a named party that was used.
 */
namespace LorvoVel.Domain.Events.NamedParty;

public class NamedPartyIsUsedEvent : IDomainEvent
{
    public NamedPartyIsUsedEvent(int namedPartyId) => 
        NamedPartyId = namedPartyId;
    
    public int NamedPartyId { get; }
}
