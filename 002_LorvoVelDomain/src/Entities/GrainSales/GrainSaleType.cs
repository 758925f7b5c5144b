/*
 * Two fixed grain sale kinds as lookup records whose Code is always DefaultCode and whose owner is
 * always SYS, whatever the caller passes.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.GrainSales;

public record GrainSaleType(int Id, string Name) : LookupEntityBase(Id, Name, DefaultCode, "SYS")
{
    public static readonly GrainSaleType Actual = new(Id: 1, Name: "Actual");
    public static readonly GrainSaleType Projected = new(Id: 2, Name: "Projected");
}
