/*
 * An immutable pair of settled bushels and their price.
 */
namespace LorvoVel.Domain.Entities.GrainSales;
public class SettledGrain
{
    public decimal Bushels { get; init; }
    public decimal Price { get; init; }
}
