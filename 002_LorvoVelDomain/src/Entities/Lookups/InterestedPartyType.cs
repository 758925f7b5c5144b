/*
 * Roles an interested party can hold, as static instances that all use the default code and the
 * system owner code and start enabled.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

public record InterestedPartyType : LookupEntityWithEnable, IAuditableEntity, IEquatable<InterestedPartyType>
{
    /// <summary>
    /// Id, Name and Code are named in their own positions, which lets the owner code follow as a
    /// positional argument.
    /// </summary>
    public static readonly InterestedPartyType Beneficiary = new(Id: 1, Name: "Beneficiary", Code: DefaultCode, "SYS");
    public static readonly InterestedPartyType Attorney = new(Id: 2, Name: "Attorney", Code: DefaultCode, "SYS");
    public static readonly InterestedPartyType Accountant = new(Id: 3, Name: "Accountant", Code: DefaultCode, "SYS");
    public static readonly InterestedPartyType Trustee = new(Id: 4, Name: "Trustee", Code: DefaultCode, "SYS");
    public static readonly InterestedPartyType Other = new(Id: 5, Name: "Other", Code: DefaultCode, "SYS");
    public static readonly InterestedPartyType Spouse = new(Id: 6, Name: "Spouse", Code: DefaultCode, "SYS");
    public static readonly InterestedPartyType PowerOfAttorney = new(Id: 7, Name: "Power of Attorney", Code: DefaultCode, "SYS");
    public static readonly InterestedPartyType Executor = new(Id: 8, Name: "Executor", Code: DefaultCode, "SYS");

    /// <summary>
    /// The base expects enabled third, so the constructor reorders its arguments; keep that mapping
    /// when changing either signature.
    /// </summary>
    public InterestedPartyType(int Id, string Name, string Code, string OrgControlCode, bool Enabled = true) : base(Id, Name, Enabled, Code, OrgControlCode)
    { }
}
