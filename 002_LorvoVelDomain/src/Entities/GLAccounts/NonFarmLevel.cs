/*
 * Three fixed levels (account, farm or both), held as system-owned lookup records.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.GLAccounts;

public record NonFarmLevel(int Id, string Name, string Code, string OrgControlCode) : LookupEntityBase(Id, Name, Code, OrgControlCode)
{
    /// <summary>
    /// The codes don't follow the names' initials: Account is Y and Farm is N, and only Both's B
    /// matches.
    /// </summary>
    public static readonly NonFarmLevel Account = new(Id: 1, Name: "Account", Code: "Y", OrgControlCode: "SYS");
    public static readonly NonFarmLevel Farm = new(Id: 2, Name: "Farm", Code: "N", OrgControlCode: "SYS");
    public static readonly NonFarmLevel Both = new(Id: 3, Name: "Both", Code: "B", OrgControlCode: "SYS");
}
