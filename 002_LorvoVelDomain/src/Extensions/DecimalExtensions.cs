/*
 * Rounds to two decimals with midpoints away from zero, so 2.345 becomes 2.35 and -2.345 becomes
 * -2.35.
 */
namespace LorvoVel.Domain.Extensions
{
    public static class DecimalExtensions
    {
        public static decimal RoundToPennies(this decimal value) => Math.Round(value, 2, MidpointRounding.AwayFromZero);
    }

}
