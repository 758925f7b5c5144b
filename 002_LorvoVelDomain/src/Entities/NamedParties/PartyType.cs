/*
 * Roles a named party plays. The role records follow from what is linked to the party: owners,
 * interested parties and farm operators, and for vendors the generic Vendor role plus one role per
 * vendor type. Vendor types 1 to 3 each have their own role; all later vendor types share
 * OtherVendor.
 */
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Lookups;

namespace LorvoVel.Domain.Entities.NamedParties;

public record PartyType(int Id, string Name) : LookupEntityBase(Id, Name, DefaultCode, "SYS"), IStaticLookup
{
    public static readonly PartyType Owner = new(1, "Owner");
    public static readonly PartyType InterestedParty = new(2, "Interested Party");
    public static readonly PartyType Operator = new(3, "Operator");
    public static readonly PartyType Vendor = new(4, "Vendor");
    public static readonly PartyType OnSiteStorage = new(5, "On-Site Storage");
    public static readonly PartyType ElevatorStorage = new(6, "Elevator Storage");
    public static readonly PartyType DummyType = new(7, "Dummy Type");
    public static readonly PartyType OtherVendor = new(8, "Other Vendor");

    /// <summary>
    /// The role a vendor of this type plays, e.g. ElevatorStorage for VendorType.ElevatorStorage.
    /// </summary>
    public static PartyType GetFrom(VendorType vendorType) => vendorType.Id switch
    {
        1 => OnSiteStorage,
        2 => ElevatorStorage,
        3 => DummyType,
        _ => OtherVendor
    };
}
