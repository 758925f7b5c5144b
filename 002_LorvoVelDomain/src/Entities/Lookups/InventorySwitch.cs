/*
 * Kinds of inventory change, each with a one-letter code that is unique within the set, so the
 * code alone identifies an entry.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups
{
    public record InventorySwitch(int Id, string Name, string Code, string OrgControlCode) : LookupEntityBase(Id, Name, Code, OrgControlCode), IStaticLookup, IEquatable<InventorySwitch?>
    {
        /// <summary>
        /// Added, Increase, Decrease, Sale and Reversal use "A", "I", "D", "S" and "R"; a new entry
        /// needs a letter not yet taken to keep the codes distinct.
        /// </summary>
        public static readonly InventorySwitch Added = new(Id: 1, Name: "Added", Code: "A", OrgControlCode: Const.SYS);
        public static readonly InventorySwitch Increase = new(Id: 2, Name: "Increase", Code: "I", OrgControlCode: Const.SYS);
        public static readonly InventorySwitch Decrease = new(Id: 3, Name: "Decrease", Code: "D", OrgControlCode: Const.SYS);
        public static readonly InventorySwitch Sale = new(Id: 4, Name: "Sale", Code: "S", OrgControlCode: Const.SYS);
        public static readonly InventorySwitch Reversal = new(Id: 5, Name: "Reversal", Code: "R", OrgControlCode: Const.SYS);
    }
}
