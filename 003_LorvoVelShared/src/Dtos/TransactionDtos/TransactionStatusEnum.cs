/*
 * The transaction statuses (the ids of the transaction status lookup): posted, or pending
 * (an outstanding entry). Posted and PostedTransaction are one status under the two names callers use.
 */
namespace LorvoVel.Shared.Dtos.TransactionDtos;

public enum TransactionStatusEnum
{
    PostedTransaction = 1,
    PendingTransaction = 2,
    Posted = PostedTransaction
}
