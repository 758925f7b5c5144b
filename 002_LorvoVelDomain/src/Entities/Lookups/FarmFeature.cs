/*
 * Lists farm features as static record instances that share one default code and the system owner
 * code, and links each feature to the farms that carry it.
 */
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Farms;

namespace LorvoVel.Domain.Entities.Lookups;

public record FarmFeature(int Id, string Name, string Code, string OrgControlCode, bool Enabled = true) :
    LookupEntityWithEnable(Id, Name, Enabled, Code, OrgControlCode), IAuditableEntity, IEquatable<FarmFeature>
{
    public static readonly FarmFeature Wind = new(1, "Wind", DefaultCode, Const.SYS);
    public static readonly FarmFeature Solar = new(2, "Solar", DefaultCode, Const.SYS);
    public static readonly FarmFeature Organic = new(3, "Organic", DefaultCode, Const.SYS);
    public static readonly FarmFeature TransitionToOrganic = new(4, "Transition to Organic", DefaultCode, Const.SYS);
    public static readonly FarmFeature Crp = new(5, "CRP", DefaultCode, Const.SYS);
    public static readonly FarmFeature Cannabis = new(6, "Cannabis", DefaultCode, Const.SYS);
    public static readonly FarmFeature CarbonCredit = new(7, "Carbon Credit", DefaultCode, Const.SYS);

    /// <summary>
    /// As a record property, Farms takes part in value equality; the constructor never assigns it,
    /// so the static instances start with it null.
    /// </summary>
    public ICollection<Farm> Farms { get; private set; }
}
