/*
 * Describes a security type: the id, name, code and enabled flag held by the base lookup record,
 * plus the category and lot type ids.
 */
using System;

namespace LorvoVel.Shared.Dtos
{
    public record SecurityTypeDto : LookupWithEnableDto, IEquatable<SecurityTypeDto>
    {
        public SecurityTypeDto(int Id, string Name, int SecurityCategoryCodeId, int LotTypeId, string Code, bool Enabled) : base(Id, Name, Code, Enabled) 
        {
            this.SecurityCategoryCodeId = SecurityCategoryCodeId;
            this.LotTypeId = LotTypeId;
        }

        public int SecurityCategoryCodeId { get; init; }
        public int LotTypeId { get; init; }

        /// <summary>
        /// Outputs values in constructor parameter order, so deconstruction mirrors construction,
        /// with the category and lot type between Name and Code.
        /// </summary>
        public void Deconstruct(out int Id, out string Name, out int SecurityCategoryCodeId, out int LotTypeId, out string Code, out bool Enabled)
        {
            Id = this.Id;
            Name = this.Name;
            SecurityCategoryCodeId = this.SecurityCategoryCodeId;
            LotTypeId = this.LotTypeId;
            Code = this.Code;
            Enabled = this.Enabled;
        }
    }  
}
