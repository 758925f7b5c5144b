/*
 * Kinds of tickler. The id picks how Tickler.RecipientsString lists recipients: 2 names external
 * parties and 3 the internal users, groups and account officer.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Ticklers;

public record TicklerType(int Id, string Name) : LookupEntityBase(Id, Name, DefaultCode, "SYS"), IStaticLookup
{
    public static readonly TicklerType PendingTransaction = new(1, "Pending Transaction");
    public static readonly TicklerType External = new(2, "External");
    public static readonly TicklerType Internal = new(3, "Internal");
}
