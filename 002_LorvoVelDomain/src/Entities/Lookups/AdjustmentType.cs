/*
 * Kinds of balancing adjustment, fixed to DefaultCode and the "SYS" owner.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

public record AdjustmentType(int Id, string Name) : LookupEntityBase(Id, Name, DefaultCode, "SYS")
{
    public static readonly AdjustmentType Dda = new(1, "Ag DDA Checks Outstanding");

    public static readonly AdjustmentType Escrow = new(2, "Escrow Checks Outstanding");

    /// <summary>
    /// Ids 1 and 2 name specific outstanding-check kinds, while id 3 is the free-form kind.
    /// </summary>
    public static readonly AdjustmentType UserDefined = new(3, "User defined");
}
