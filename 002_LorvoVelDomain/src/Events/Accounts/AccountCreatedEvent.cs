/*
 * Domain event carrying a newly created account; the property can be reassigned after
 * construction.
 */
using LorvoVel.Domain.Entities.Accounts;

namespace LorvoVel.Domain.Events.Accounts;

public class AccountCreatedEvent : IDomainEvent
{
    public AccountCreatedEvent(Account account) => Account = account;

    public Account Account { get; set; }
}
