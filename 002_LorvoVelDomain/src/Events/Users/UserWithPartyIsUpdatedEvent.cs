/*
 * Event carrying an updated user and, optionally, that user's former named party id. The id stays
 * null when the caller omits it.
 */
using LorvoVel.Domain.Entities.Users;

namespace LorvoVel.Domain.Events.Users;

public class UserWithPartyIsUpdatedEvent : IDomainEvent
{
    public UserWithPartyIsUpdatedEvent(User user, int? originalNamedPartyId = null)
    {
        User = user;
        OriginalNamedPartyId = originalNamedPartyId;
    }

    public User User { get; }
    public int? OriginalNamedPartyId { get; }
}
