/*
 * Four fixed financial statement lines, held as system-owned lookup records.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.GLAccounts;

public record StatementLine(int Id, string Name, string Code, string OrgControlCode) : LookupEntityBase(Id, Name, Code, OrgControlCode)
{
    /// <summary>
    /// Every line shares DefaultCode, so Code can't tell them apart, and only Id or Name does; for
    /// example, Crop is Id 2.
    /// </summary>
    public static readonly StatementLine Livestock = new(Id: 1, Name: "Livestock", Code: DefaultCode, OrgControlCode: "SYS");
    public static readonly StatementLine Crop = new(Id: 2, Name: "Crop", Code: DefaultCode, OrgControlCode: "SYS");
    public static readonly StatementLine Other = new(Id: 3, Name: "Other (operating)", Code: DefaultCode, OrgControlCode: "SYS");
    /// <summary>
    /// The field None displays as Non-Operating.
    /// </summary>
    public static readonly StatementLine None = new(Id: 4, Name: "Non-Operating", Code: DefaultCode, OrgControlCode: "SYS");
}
