/*
 * Line total of an inventory transaction: price times units, rounded to cents. For example, a
 * price of 1.005 times 1 unit gives 1.01.
 */
using LorvoVel.Domain.Entities.Transactions;


namespace LorvoVel.Domain.Extensions
{
    public static class InventoryTransactionExtensions
    {
        public static decimal RoundedPriceTimesUnits(this InventoryTransaction inventoryTransaction) => 
            (inventoryTransaction.Price * inventoryTransaction.Units).RoundToPennies();
    }
}
