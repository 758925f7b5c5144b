/*
 * Lists the states a check moves through as static instances, with no Enabled flag.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

public record CheckStatus(int Id, string Name, string Code, string OrgControlCode)
    : LookupEntityBase(Id, Name, Code, OrgControlCode), IStaticLookup
{
    /// <summary>
    /// Every status uses DefaultCode, so the codes are all the same. Only Id and Name tell the
    /// statuses apart.
    /// </summary>
    public static readonly CheckStatus Request = new(1, "Request", DefaultCode, "SYS");

    public static readonly CheckStatus Written = new(2, "Written", DefaultCode, "SYS");

    public static readonly CheckStatus StopPay = new(3, "Stop Pay", DefaultCode, "SYS");

    /// <summary>
    /// The over-30 and over-90 days entries are separate statuses with their own ids, not a
    /// computed age.
    /// </summary>
    public static readonly CheckStatus OutstandingOver30Days = new(4, "Outstanding Over 30 Days", DefaultCode, "SYS");

    public static readonly CheckStatus OutstandingOver90Days = new(5, "Outstanding Over 90 Days", DefaultCode, "SYS");

    public static readonly CheckStatus Voided = new(6, "Voided", DefaultCode, "SYS");

    public static readonly CheckStatus Cleared = new(7, "Cleared", DefaultCode, "SYS");
}
