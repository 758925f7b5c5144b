/*
 * Line total of a commitment: price times bushels, rounded to cents with midpoints away from zero.
 */
using LorvoVel.Domain.Entities.Commitment;

namespace LorvoVel.Domain.Extensions
{
    public static class CommitmentExtensions
    {
        public static decimal RoundedPriceTimesBushels(this Commitment commitment) => (commitment.Price * commitment.Bushels).RoundToPennies();
    }
}
