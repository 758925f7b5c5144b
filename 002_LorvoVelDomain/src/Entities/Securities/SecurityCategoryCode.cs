/*
 * Holds asset and liability as shared static lookup instances, each with a one-letter code. Like
 * the lot kinds, it passes a fixed owner to the base and unpacks as (id, name, code).
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Securities
{
    public record SecurityCategoryCode : LookupEntityBase
    {
        public static readonly SecurityCategoryCode Asset = new(1, "Asset", "A");
        public static readonly SecurityCategoryCode Liability = new(2, "Liability", "L");

        public SecurityCategoryCode(int Id, string Name, string Code) : base(Id, Name, Code, "SYS")
        {
        }

        public void Deconstruct(out int Id, out string Name, out string Code)
        {
            Id = this.Id;
            Name = this.Name;
            Code = this.Code;
        }
    }
}
