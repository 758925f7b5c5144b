/*
 * Life-cycle states of a named party. Using a party revives an inactive one, and a date of death
 * marks it deceased.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.NamedParties;

public record PartyStatus(int Id, string Name) : LookupEntityBase(Id, Name, DefaultCode, "SYS"), IStaticLookup
{
    public static readonly PartyStatus Active = new(1, "Active");
    public static readonly PartyStatus InActive = new(2, "Inactive");
    public static readonly PartyStatus Deceased = new(3, "Deceased");
}
