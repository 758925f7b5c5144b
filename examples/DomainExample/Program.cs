// The domain part in use, as a server would use it: create an account from the client's record,
// update it, and read the domain events it raised (a server publishes them through MediatR).
using LorvoVel.Domain.Entities.Accounts;
using LorvoVel.Domain.Events.Accounts;
using LorvoVel.Shared.Dtos.AccountDtos;

var account = Account.Create(new AccountCreateDto { DepartmentId = 1, AccountName = "Smith Trust", ShortName = "SMITH" });
account.Update(new AccountInDto { DepartmentId = 1, AccountName = "Smith Family Trust", ShortName = "SMITH" });

foreach (var domainEvent in account.DomainEvents)
{
    Console.WriteLine(domainEvent switch
    {
        AccountCreatedEvent created => $"created: account {created.Account.ShortName}",
        AccountUpdatedEvent updated => $"updated: {updated.Original.AccountName} -> {updated.Account.AccountName}",
        _ => domainEvent.GetType().Name
    });
}
