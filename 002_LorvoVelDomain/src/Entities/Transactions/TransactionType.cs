/*
 * The two sides of a ledger entry. Reversing a transaction swaps ids 1 and 2, so the ids of Debit
 * and Credit must stay as they are.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Transactions;

public record TransactionType(int Id, string Name) : LookupEntityBase(Id, Name, DefaultCode, "SYS"), IStaticLookup
{
    public static readonly TransactionType Debit = new(1, "Debit");
    public static readonly TransactionType Credit = new(2, "Credit");
}
