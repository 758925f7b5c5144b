/*
 * Country list containing one named country and a catch-all entry.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

public record Country : LookupEntityBase, IStaticLookupEntity
{
    public Country(int id, string name) : base(id, name, DefaultCode, "SYS")
    {
    }

    public static readonly Country UnitedStates = new(1, "United States");

    /// <summary>
    /// Using int.MaxValue as the id puts this entry after every other id in numeric order.
    /// </summary>
    public static readonly Country International = new(int.MaxValue, "International");
}
