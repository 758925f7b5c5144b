/*
 * Domain event carrying the farm operator being deleted, assigned once in the constructor.
 */
using LorvoVel.Domain.Entities.FarmOperators;

namespace LorvoVel.Domain.Events.FarmOperators;

public class FarmOperatorDeletedEvent : IDomainEvent
{
    public FarmOperatorDeletedEvent(FarmOperator farmOperator) => FarmOperator = farmOperator;

    public FarmOperator FarmOperator { get; }
}
