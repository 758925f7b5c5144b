/*
 * Fixed bank accounts, each carrying its account number as a string Code, owned by "SYS" and
 * enabled by default.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

public record BankAccount(int Id, string Name, string Code, string OrgControlCode, bool Enabled = true)
    : LookupEntityWithEnable(Id, Name, Enabled, Code, OrgControlCode), IAuditableEntity
{
    /// <summary>
    /// The account numbers are compared as text, not as numbers.
    /// </summary>
    public static readonly BankAccount Sweep = new(1, "Sweep", "10077385", "SYS");

    public static readonly BankAccount DdaAccount = new(2, "DdaAccount", "10077396", "SYS");

    public static readonly BankAccount EscrowAcct = new(3, "EscrowAcct", "10148940", "SYS");
}
