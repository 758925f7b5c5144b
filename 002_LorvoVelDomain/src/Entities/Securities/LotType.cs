/*
 * Holds the three lot kinds as shared static lookup instances. Callers test a lot's kind by Id and
 * can unpack an instance as (id, name, code).
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Securities
{
    public record LotType : LookupEntityBase
    {
        public static readonly LotType SingleLot = new(1, "Single Lot", "S");

        public static readonly LotType MultipleLot = new(2, "Multiple Lot", "M");

        public static readonly LotType Grain = new(3, "Grain", "G");

        public LotType(int Id, string Name, string Code) : base(Id, Name, Code, "SYS")
        {
        }

        /// <summary>
        /// Matches on Id alone, so a LotType built with Id 2 counts as a multiple lot even if its
        /// name or code differ.
        /// </summary>
        public bool IsMultipleLot => Id == MultipleLot.Id;

        public bool IsSingleLot => Id == SingleLot.Id;

        public void Deconstruct(out int Id, out string Name, out string Code)
        {
            Id = this.Id;
            Name = this.Name;
            Code = this.Code;
        }
    }
}
