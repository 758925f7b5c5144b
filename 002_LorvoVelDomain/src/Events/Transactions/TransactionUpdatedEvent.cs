/*
 * Event carrying an updated transaction, which the constructor stores once in a read-only
 * property.
 */
using LorvoVel.Domain.Entities.Transactions;

namespace LorvoVel.Domain.Events.Transactions
{
    public class TransactionUpdatedEvent : IDomainEvent
    {
        public TransactionUpdatedEvent(Entities.Transactions.Transaction transaction) =>
            Transaction = transaction;

        public Entities.Transactions.Transaction Transaction { get; }
    }
}
