/*
 * Domain event for an account update, carrying the current account and the original, both fixed at
 * construction.
 */
using LorvoVel.Domain.Entities.Accounts;

namespace LorvoVel.Domain.Events.Accounts;

public class AccountUpdatedEvent : IDomainEvent
{
    public AccountUpdatedEvent(Account account, Account original)
    {
        Account = account;
        Original = original;
    }

    public Account Account { get; }
    public Account Original { get; }
}
