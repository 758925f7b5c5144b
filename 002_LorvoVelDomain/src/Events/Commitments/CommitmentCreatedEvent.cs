/*
 * Domain event carrying a newly created commitment, set once in the constructor.
 */
using LorvoVel.Domain.Entities.Commitment;

namespace LorvoVel.Domain.Events.Commitments;

public class CommitmentCreatedEvent : IDomainEvent
{
    public CommitmentCreatedEvent(Commitment сommitment) => Commitment = сommitment;

    public Commitment Commitment { get; }
}
