/*
 * Defines the fixed transaction operation kinds as shared static instances with ids 1 to 8. Every
 * kind passes the base's DefaultCode and the "SYS" control code, so only Id and Name tell them
 * apart.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Transactions;

public record OperationType(int Id, string Name) : LookupEntityBase(Id, Name, DefaultCode, "SYS"), IEquatable<OperationType>
{
    public static readonly OperationType DebitAndCredit = new OperationType(1, "Debit and Credit");
    public static readonly OperationType AutoFee = new OperationType(2, "Auto Fee");
    public static readonly OperationType OwnerDistributions = new OperationType(3, "Owner Distributions");
    public static readonly OperationType Patronage = new OperationType(4, "Patronage");
    public static readonly OperationType TaxBillPayment = new OperationType(5, "Tax Bill Payment");
    public static readonly OperationType GrainSaleSettlement = new OperationType(6, "Grain Sale Settlement");
    public static readonly OperationType MoneyMarketInterest = new OperationType(7, "Money Market Interest");
    public static readonly OperationType CashSweep = new OperationType(8, "Cash Sweep");

    /// <summary>
    /// Fixes the record equality tag, so an OperationType never equals a TransactionStatus that has
    /// the same Id and Name.
    /// </summary>
    protected override Type EqualityContract => typeof(OperationType);
}
