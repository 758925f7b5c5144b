/*
 * Domain event carrying the commitment being deleted, set once in the constructor.
 */
using LorvoVel.Domain.Entities.Commitment;

namespace LorvoVel.Domain.Events.Commitments;

public class CommitmentDeletedEvent : IDomainEvent
{
    public CommitmentDeletedEvent(Commitment сommitment) => Commitment = сommitment;

    public Commitment Commitment { get; }
}
