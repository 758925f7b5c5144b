/*
 * Line total of settled grain: price times bushels, rounded to cents with midpoints away from
 * zero.
 */
using LorvoVel.Domain.Entities.GrainSales;

namespace LorvoVel.Domain.Extensions
{
    public static class SettledGrainExtensions
    {
        public static decimal RoundedPriceTimesBushels(this SettledGrain settledGrain) => (settledGrain.Price * settledGrain.Bushels).RoundToPennies();        
    }
}
