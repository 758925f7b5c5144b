/*
 * Links a party to a vendor type. Equality compares both ids, and the Column attributes map them
 * to the VendorTypesId and PartiesId columns.
 */
namespace LorvoVel.Domain.Entities.NamedParties;

public class NamedPartyVendorType : ValueObject
{
    protected NamedPartyVendorType()
    {
    }

    public NamedPartyVendorType(VendorType vendorType)
    {
        // Copies only the vendor type id. The party id stays at 0 until it is set elsewhere.
        VendorTypeId = vendorType.Id;
    }

    [Column("VendorTypesId")]
    public int VendorTypeId { get; private set; }

    [Column("PartiesId")]
    public int NamedPartyId { get; private set; }

    protected override IEnumerable<object> GetAtomicValues()
    {
        yield return VendorTypeId;
        yield return NamedPartyId;
    }
}
