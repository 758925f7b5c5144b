/*
 * Defines the three account kinds as shared static instances that, unlike statuses, carry an
 * enabled flag which defaults to true and can be unpacked with the other four values.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

public record AccountType : LookupEntityWithEnable, IAuditableEntity
{
    /// <summary>
    /// The base takes Enabled before Code, so arguments are reordered here.
    /// </summary>
    public AccountType(int Id, string Name, string Code, string OrgControlCode, bool Enabled = true)
        : base(Id, Name, Enabled, Code, OrgControlCode)
    { }

    public void Deconstruct(out int Id, out string Name, out string Code, out string OrgControlCode, out bool Enabled)
    {
        Id = this.Id;
        Name = this.Name;
        Code = this.Code;
        OrgControlCode = this.OrgControlCode;
        Enabled = this.Enabled;
    }

    public static readonly AccountType Agency = new(1, nameof(Agency), "A", "SYS", true);
    public static readonly AccountType Trust = new(2, nameof(Trust), "T", "SYS", true);
    public static readonly AccountType Other = new(3, nameof(Other), "O", "SYS", true);
}
