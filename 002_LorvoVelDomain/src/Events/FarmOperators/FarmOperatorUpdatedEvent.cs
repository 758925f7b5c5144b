/*
 * Domain event for a farm operator update, holding both the current operator and the original,
 * each read-only after construction.
 */
using LorvoVel.Domain.Entities.FarmOperators;

namespace LorvoVel.Domain.Events.FarmOperators;

public class FarmOperatorUpdatedEvent : IDomainEvent
{
    public FarmOperatorUpdatedEvent(FarmOperator farmOperator, FarmOperator original)
    {
        FarmOperator = farmOperator;
        Original = original;
    }

    public FarmOperator FarmOperator { get; }

    public FarmOperator Original { get; }
}
