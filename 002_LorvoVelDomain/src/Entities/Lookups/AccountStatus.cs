/*
 * Defines the four account statuses as shared static instances carrying id, name, code and owner
 * code, which positional deconstruction can split back out.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

public record AccountStatus : LookupEntityBase, IStaticLookup
{
    public AccountStatus(int Id, string Name, string Code, string OrgControlCode)
        : base(Id, Name, Code, OrgControlCode)
    { }

    /// <summary>
    /// Needed because only positional records get a generated Deconstruct; the out order matches
    /// the constructor's.
    /// </summary>
    public void Deconstruct(out int Id, out string Name, out string Code, out string OrgControlCode)
    {
        Id = this.Id;
        Name = this.Name;
        Code = this.Code;
        OrgControlCode = this.OrgControlCode;
    }

    public static readonly AccountStatus Open = new(1, nameof(Open), "O", "SYS");
    public static readonly AccountStatus Closed = new(2, nameof(Closed), "C", "SYS");
    public static readonly AccountStatus Frozen = new(3, nameof(Frozen), "F", "SYS");
    public static readonly AccountStatus Suspended = new(4, nameof(Suspended), "S", "SYS");

}
