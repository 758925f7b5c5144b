/*
 * Domain event for a commitment update, pairing the current commitment with the original passed in
 * alongside it.
 */
using LorvoVel.Domain.Entities.Commitment;

namespace LorvoVel.Domain.Events.Commitments;

public class CommitmentUpdatedEvent : IDomainEvent
{
    public CommitmentUpdatedEvent(Commitment commitment, Commitment original)
    {
        Commitment = commitment;
        Original = original;
    }

    public Commitment Commitment { get; }
    public Commitment Original { get; }
}
