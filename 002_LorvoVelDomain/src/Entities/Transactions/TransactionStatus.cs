/*
 * Defines the posting statuses Posted, Pending and Overdue as shared instances with ids 1 to 3,
 * each using the base DefaultCode and "SYS" control code.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Transactions;

public record TransactionStatus(int Id, string Name) : LookupEntityBase(Id, Name, DefaultCode, "SYS"), IEquatable<TransactionStatus>
{
    public static readonly TransactionStatus Posted = new TransactionStatus(1, "Posted");
    public static readonly TransactionStatus Pending = new TransactionStatus(2, "Pending");
    public static readonly TransactionStatus Overdue = new TransactionStatus(3, "Overdue");

    protected override Type EqualityContract => typeof(TransactionStatus);
}
