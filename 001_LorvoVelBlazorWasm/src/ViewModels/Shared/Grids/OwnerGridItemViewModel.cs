/*
 * Turns one owner DTO into display-ready values for a grid row. The constructor rejects a null DTO
 * and requires OwnerParty to be set. It formats the name, address, 1099 flag and phone once.
 * DateW9Recorded is recomputed from the stored DTO on every read.
 */
using LorvoVel.BlazorWasm.ValueObjects;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.OwnerDtos;
using LorvoVel.Shared.Utilities;
using System;

namespace LorvoVel.BlazorWasm.ViewModels.Shared.Grids
{
    /// <summary>
    /// Represents view model for owner details ui control
    /// </summary>
    public class OwnerGridItemViewModel
    {
        public OwnerOutDto Dto { get; }
        
        public PartyName OwnerName { get; }

        public string MobilePhone { get; }

        public LookupWithEnableDto Type { get; }

        public string M1099 { get; }
        public LookupWithEnableDto ManagementCapacity { get; }

        public decimal Ownership { get; }

        public PartyDtoBase OwnerParty { get; }

        public string DateW9Recorded
        {
            get
            {
                // The time of day is dropped before formatting, and a missing date displays as
                // "-".
                return Dto.DateW9Recorded.HasValue 
                    ? Dto.DateW9Recorded.Value.Date.ToFarmDateFormat() 
                    : "-";
            }
        }

        public Address Address { get; }

        public OwnerGridItemViewModel(OwnerOutDto dto)
        {
            Dto = dto ?? throw new ArgumentNullException(nameof(dto));

            Type = dto.Type;
            ManagementCapacity = dto.ManagementCapacity;
            Ownership = dto.Ownership;

            OwnerParty = Dto.OwnerParty;

            Address = new(dto.OwnerParty.Address);

            M1099 = OwnerParty.M1099.ToYesNo();

            OwnerName = new(OwnerParty.FirstName, OwnerParty.LastName, OwnerParty.OrgName);
            // Dashes are removed and whitespace trimmed before masking. For example,
            // "555-123-4567" reaches ToMaskedPhone as "5551234567". A null phone stays null.
            MobilePhone = OwnerParty.MobilePhone?.Replace("-","").Trim().ToMaskedPhone();            
        }
    }
}
