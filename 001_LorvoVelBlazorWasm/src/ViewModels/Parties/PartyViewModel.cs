/*
 * Adapts a party DTO for display. It wraps the address, tax id and name in value objects when
 * constructed, and it formats the rest on each read. Phone fields are reduced to digits before
 * masking, and dates use MM/dd/yyyy.
 */
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.ValueObjects;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Utilities;
using System.Text.RegularExpressions;

namespace LorvoVel.BlazorWasm.ViewModels.Parties;

public class PartyViewModel
{
    public PartyViewModel(PartyOutDto dto, IEnumerable<TaxFlagDto> taxFlags)
    {
        Dto = dto ?? throw new ArgumentNullException(nameof(dto));
        Address = new Address(dto.Address);
        // The mask comes from the tax flag whose Id matches the party's flag. With no match the
        // mask is null and the tax id is shown as entered.
        TaxId = new TaxId(dto.TaxId, taxFlags.FirstOrDefault(x => x.Id == dto.TaxFlagId)?.Mask);
        PartyName = new(dto.FirstName, dto.LastName, dto.OrgName);
        // Masked without a country id, unlike Address.CityStateZipCode, which passes one. A null
        // address or zip code gives null.
        ZipCode = dto.Address?.ZipCode?.ToMaskedZipCode();
    }

    public string? ZipCode { get; set; }

    public PartyOutDto Dto { get; }

    public Address Address { get; }

    public PartyName PartyName { get; }

    public LookupDto Status => Dto.Status;

    /// <summary>
    /// Types with Id 1 are left out. A null Types list yields an empty list.
    /// </summary>
    public List<string> VendorTypes => Dto.Types?.Where(t => t.Id != 1).Select(t => t.ToString()).ToList() ?? Enumerable.Empty<string>().ToList();

    public string M1099 => Dto.M1099.ToYesNo();

    /// <summary>
    /// All non-digit characters are stripped before masking, e.g. "(555) 123-4567" becomes
    /// "5551234567" first. The same rule applies to the three numbers below.
    /// </summary>
    public string MobilePhone => string.IsNullOrEmpty(Dto.MobilePhone) ? string.Empty : Regex.Replace(Dto.MobilePhone, @"[^\d]", string.Empty).Trim().ToMaskedPhone();

    public string HomePhone => string.IsNullOrEmpty(Dto.HomePhone) ? string.Empty : Regex.Replace(Dto.HomePhone, @"[^\d]", string.Empty).Trim().ToMaskedPhone();

    public string BusinessPhone => string.IsNullOrEmpty(Dto.BusinessPhone) ? string.Empty : Regex.Replace(Dto.BusinessPhone, @"[^\d]", string.Empty).Trim().ToMaskedPhone();

    public string FaxNumber => string.IsNullOrEmpty(Dto.FaxNumber) ? string.Empty : Regex.Replace(Dto.FaxNumber, @"[^\d]", string.Empty).Trim().ToMaskedPhone();

    public string TaxIdMasked => TaxId.Value;

    public TaxId TaxId { get; }

    public string? Notes => Dto.Notes;

    /// <summary>
    /// Joins the filtered vendor types with ';' and no spaces.
    /// </summary>
    public string VendorTypesString => string.Join(';', VendorTypes);

    public string DateOfBirth => Dto.DateOfBirth?.ToString("MM/dd/yyyy") ?? string.Empty;

    public string DateDeceased => Dto.DateDeceased?.ToString("MM/dd/yyyy") ?? string.Empty;
}
