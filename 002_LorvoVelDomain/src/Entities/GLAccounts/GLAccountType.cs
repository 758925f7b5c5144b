/*
 * Four fixed general ledger account types, held as system-owned lookup records.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.GLAccounts;

public record GLAccountType(int Id, string Name, string Code, string OrgControlCode) : LookupEntityBase(Id, Name, Code, OrgControlCode)
{
    /// <summary>
    /// Each instance pairs an Id with a one-letter Code that matches its name's initial; for
    /// example, Asset is Id 1 with Code A.
    /// </summary>
    public static readonly GLAccountType Asset = new(Id: 1, Name: "Asset", Code: "A", OrgControlCode: "SYS");
    public static readonly GLAccountType Liability = new(Id: 2, Name: "Liability", Code: "L", OrgControlCode: "SYS");
    public static readonly GLAccountType Income = new(Id: 3, Name: "Income", Code: "I", OrgControlCode: "SYS");
    public static readonly GLAccountType Expense = new(Id: 4, Name: "Expense", Code: "E", OrgControlCode: "SYS");
}
