/*
 * Defines the fixed lease and rental arrangement kinds as shared static instances, each owned by
 * "SYS" and enabled by default. Record value equality means a copy with the same values compares
 * equal to these.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

/// <summary>
/// The record takes Id, Name, Code, owner, Enabled but hands them to the base as Id, Name, Enabled,
/// Code, owner, so any reordering must keep that mapping.
/// </summary>
public record ArrangementCode(int Id, string Name, string Code, string OrgControlCode, bool Enabled = true)
    : LookupEntityWithEnable(Id, Name, Enabled, Code, OrgControlCode), IAuditableEntity
{
    public static readonly ArrangementCode None = new(1, "None", "0", "SYS");

    /// <summary>
    /// Codes run one behind ids: id 2 has code "1" and id 11 has code "10". As strings, "10" sorts
    /// before "2".
    /// </summary>
    public static readonly ArrangementCode CropShareLease = new(2, "Crop Share Lease", "1", "SYS");

    public static readonly ArrangementCode LiveStockShareLease = new(3, "Live Stock Share Lease", "2", "SYS");

    public static readonly ArrangementCode CashRentLease = new(4, "Cash Rent Lease", "3", "SYS");

    public static readonly ArrangementCode VariableCashLandLease = new(5, "Variable Cash Land Lease", "4", "SYS");

    public static readonly ArrangementCode CustomCropArrangement = new(6, "Custom Crop Arrangement", "5", "SYS");

    public static readonly ArrangementCode DirectLaborCrop = new(7, "Direct Labor Crop", "6", "SYS");

    public static readonly ArrangementCode DirectLaborLivestock = new(8, "Direct Labor Livestock", "7", "SYS");

    public static readonly ArrangementCode BuildingCashRental = new(9, "Building Cash Rental", "8", "SYS");

    public static readonly ArrangementCode NonCropLandCashRental = new(10, "Non Crop Land Cash Rental", "9", "SYS");

    public static readonly ArrangementCode HouseRental = new(11, "House Rental", "10", "SYS");
}
