/*
 * Domain event carrying a new GL account; the property stays settable after construction.
 */
namespace LorvoVel.Domain.Events.GLAccount;

public class GlAccountCreatedEvent : IDomainEvent
{
    public GlAccountCreatedEvent(Entities.GLAccounts.GLAccount glAccount) => GlAccount = glAccount;

    public Entities.GLAccounts.GLAccount GlAccount { get; set; }
}
