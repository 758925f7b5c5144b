/*
 * Management capacities carry a flag for exclusion from discretionary IRS handling beside the
 * usual id, name and enabled state; code and owner code are fixed.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

/// <summary>
/// This class is used to  describe the capacity that accounts are needed in.  The primary use is for 
/// recording Discretionary IRS transactions 
/// If discretionary fees need to be added to an account, it will be looked for here.
/// </summary>

public record ManagementCapacity : LookupEntityWithEnable, IAuditableEntity, IEquatable<ManagementCapacity>
{
    public static readonly ManagementCapacity Agency = new(id: 1, name: "Agency", excludeFromDiscIrs: false);
    public static readonly ManagementCapacity RevocableTrust = new(id: 2, name: "Harborview Trust", excludeFromDiscIrs: false);

    public ManagementCapacity(int id, string name, bool excludeFromDiscIrs, bool enabled = true) : base(id, name, enabled, DefaultCode, Const.SYS) => ExcludeFromDiscIrs = excludeFromDiscIrs;
    /// <summary>
    /// The setter is public, so changing it on Agency or RevocableTrust changes the shared static
    /// instance for every user; the flag also takes part in value equality.
    /// </summary>
    public bool ExcludeFromDiscIrs { get; set; }
}
