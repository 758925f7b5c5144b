/*
 * Event carrying the created transaction. The name Entities.Transactions.Transaction resolves
 * through the enclosing LorvoVel.Domain namespace.
 */
using LorvoVel.Domain.Entities.Transactions;

namespace LorvoVel.Domain.Events.Transactions
{
    public class TransactionCreatedEvent : IDomainEvent
    {
        public TransactionCreatedEvent(Entities.Transactions.Transaction transaction) =>
            Transaction = transaction;

        public Entities.Transactions.Transaction Transaction { get; }
    }
}
