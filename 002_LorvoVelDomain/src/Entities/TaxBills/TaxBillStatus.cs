/*
 * Payment states of a tax bill; reverting a payment sets a bill back to Unpaid.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.TaxBills;

public record TaxBillStatus(int Id, string Name) : LookupEntityBase(Id, Name, DefaultCode, "SYS"), IStaticLookup
{
    public static readonly TaxBillStatus Unpaid = new(1, "Unpaid");
    public static readonly TaxBillStatus Paid = new(2, "Paid");
}
