/*
 * Event carrying a posted transaction, held read-only and typed by its partial name under
 * LorvoVel.Domain.Entities.
 */
using LorvoVel.Domain.Entities.Transactions;

namespace LorvoVel.Domain.Events.Transactions
{
    public class TransactionPostedEvent : IDomainEvent
    {
        public TransactionPostedEvent(Entities.Transactions.Transaction transaction) =>
            Transaction = transaction;

        public Entities.Transactions.Transaction Transaction { get; }
    }
}
