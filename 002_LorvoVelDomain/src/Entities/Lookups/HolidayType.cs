/*
 * Holiday kinds take only an id and a name, since every instance gets the default code and the
 * system owner code.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups
{
    public record HolidayType(int Id, string Name) : LookupEntityBase(Id, Name, DefaultCode, Const.SYS), IEquatable<HolidayType?>
    {
        public static readonly HolidayType Bank = new HolidayType(1, "Bank Holiday");
        public static readonly HolidayType MoneyMarket = new HolidayType(2, "Money Market Holiday");
    }
}
