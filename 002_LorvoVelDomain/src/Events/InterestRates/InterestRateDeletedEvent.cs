/*
 * Event carrying the interest rate that was deleted, in a property that stays settable after
 * construction.
 */
using LorvoVel.Domain.Entities.InterestRates;

namespace LorvoVel.Domain.Events.InterestRates;

public class InterestRateDeletedEvent : IDomainEvent
{
    public InterestRateDeletedEvent(InterestRate interestRate) => InterestRate = interestRate;
    public InterestRate InterestRate { get; set; }
}
