/*
 * Declares the three posting types that group posting codes, as static instances with fixed ids 1
 * to 3.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

public record PostingType : LookupEntityBase
{
    public static readonly PostingType Rent = new(1, "RENT");
    public static readonly PostingType CreditOrDebit = new(2, "CREDIT/DEBIT");
    public static readonly PostingType TaxBill = new(3, "TAX BILL");

    public PostingType(int Id, string Name) : base(Id, Name)
    {
    }

    /// <summary>
    /// Allows var (id, name) = PostingType.Rent; to unpack it.
    /// </summary>
    public void Deconstruct(out int Id, out string Name)
    {
        Id = this.Id;
        Name = this.Name;
    }
}
