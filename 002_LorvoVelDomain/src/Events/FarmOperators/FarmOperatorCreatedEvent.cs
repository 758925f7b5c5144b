/*
 * Domain event carrying a newly created farm operator, assigned once in the constructor.
 */
using LorvoVel.Domain.Entities.FarmOperators;

namespace LorvoVel.Domain.Events.FarmOperators;

public class FarmOperatorCreatedEvent : IDomainEvent
{
    public FarmOperatorCreatedEvent(FarmOperator farmOperator) => FarmOperator = farmOperator;

    public FarmOperator FarmOperator { get; }
}
