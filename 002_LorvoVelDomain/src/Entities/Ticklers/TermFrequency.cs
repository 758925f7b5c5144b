/*
 * How often a tickler repeats. Tickler.CalculateNextEffectiveDate branches on these ids, so they
 * must stay as they are.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Ticklers;

public record TermFrequency(int Id, string Name) : LookupEntityBase(Id, Name, DefaultCode, "SYS"), IStaticLookup
{
    public static readonly TermFrequency Monthly = new(1, "Monthly");
    public static readonly TermFrequency Daily = new(2, "Daily");
    public static readonly TermFrequency MonthlySameDayOfMonth = new(3, "Monthly - same Day of Month");
    public static readonly TermFrequency SemiMonthly = new(4, "Semi-Monthly");
}
