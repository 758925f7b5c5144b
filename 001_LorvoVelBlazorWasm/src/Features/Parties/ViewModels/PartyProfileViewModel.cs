/*
 * Loads and holds the profile of one party for display. InitializeAsync fetches the lookups first,
 * because the tax mask and the vendor names are resolved against them. It then fetches the party
 * and builds the name, address, tax ID and vendor list from it. The computed properties read Dto,
 * so they are only usable after a call that found a party.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.ValueObjects;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.BlazorWasm.Features.Parties.ViewModels;

public class PartyProfileViewModel
{
    private readonly LookupService _lookupService;
    private readonly NamedPartyService _namedPartyService;

    public IEnumerable<LookupDto> VendorTypes { get; private set; } = new List<LookupDto>();
    public IEnumerable<TaxFlagDto> TaxFlags { get; private set; } = new List<TaxFlagDto>();

    public PartyProfileViewModel(LookupService lookupService, NamedPartyService namedPartyService)
    {
        _lookupService = lookupService;
        _namedPartyService = namedPartyService;
    }

    public PartyOutDto Dto { get; private set; }
    public PartyName PartyName { get; private set; }
    public Address Address { get; private set; }

    public string DateDeceased => Dto.DateDeceased?.Date.ToFarmDateFormat() ?? "-";

    /// <summary>
    /// A missing birth date shows as an empty string, while a missing death date above shows "-".
    /// </summary>
    public string DateOfBirth => Dto.DateOfBirth.HasValue
        ? Dto.DateOfBirth.Value.Date.ToFarmDateFormat()
        : string.Empty;

    public TaxId TaxId { get; private set; }
    /// <summary>
    /// Only false maps to "Optional"; any other value shows "Required".
    /// </summary>
    public string M1099 => Dto.M1099 == false ? "Optional" : "Required";


    public List<LookupDto> Vendors { get; private set; }

    public async Task InitializeAsync(int partyId)
    {
        var lookups = await _lookupService.GetLookupsAsync();
        VendorTypes = lookups.VendorTypes;
        TaxFlags = lookups.TaxFlags;

        var response = await _namedPartyService.GetAsync(partyId);

        // When the service returns null, Dto and every value built from it stay unset.
        if (response is { } dto)
        {
            Dto = dto;

            Address = new Address(Dto.Address);

            // The mask comes from the first tax flag whose Id matches, and it is null when none
            // matches.
            TaxId = new TaxId(dto.TaxId, TaxFlags.FirstOrDefault(x => x.Id == dto.TaxFlagId)?.Mask);

            PartyName = new PartyName(dto.FirstName, dto.LastName, dto.OrgName);

            // First throws InvalidOperationException if any vendor type id is missing from the
            // loaded lookups.
            Vendors = Dto
                .VendorTypeIds
                .Select(id => VendorTypes.First(l => l.Id == id))
                .ToList();
        }
    }
}
