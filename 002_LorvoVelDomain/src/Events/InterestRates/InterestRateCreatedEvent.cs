/*
 * Event carrying the interest rate that was created, in a property that stays settable after
 * construction.
 */
using LorvoVel.Domain.Entities.InterestRates;

namespace LorvoVel.Domain.Events.InterestRates;

public class InterestRateCreatedEvent : IDomainEvent
{
    public InterestRateCreatedEvent(InterestRate interestRate) => InterestRate = interestRate;
    public InterestRate InterestRate { get; set; }
}
