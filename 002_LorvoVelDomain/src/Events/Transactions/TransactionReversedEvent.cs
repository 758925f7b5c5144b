/*
 * Event carrying a reversed transaction, which the constructor stores once in a read-only
 * property.
 */
using LorvoVel.Domain.Entities.Transactions;

namespace LorvoVel.Domain.Events.Transactions
{
    public class TransactionReversedEvent : IDomainEvent
    {
        public TransactionReversedEvent(Entities.Transactions.Transaction transaction) =>
            Transaction = transaction;

        public Entities.Transactions.Transaction Transaction { get; }
    }
}
