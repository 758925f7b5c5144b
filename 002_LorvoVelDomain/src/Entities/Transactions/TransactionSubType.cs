/*
 * Defines the income, expense and co-op stock subtypes as shared instances with ids 1 to 3;
 * equality is tied to this type, so Income never equals an OperationType with Id 1.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Transactions;

public record TransactionSubType(int Id, string Name) : LookupEntityBase(Id, Name, DefaultCode, "SYS"), IEquatable<TransactionSubType>
{
    public static readonly TransactionSubType Income = new TransactionSubType(1, "Income");
    public static readonly TransactionSubType Expense = new TransactionSubType(2, "Expense");
    public static readonly TransactionSubType CoOpStock = new TransactionSubType(3, "CO-OP Stock");

    protected override Type EqualityContract => typeof(TransactionSubType);
}
