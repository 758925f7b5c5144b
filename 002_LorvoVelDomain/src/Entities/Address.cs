/*
 * Holds a postal address that is either US-style (state id and ZIP code) or international
 * (province and postal code). Each constructor and Update keep one pair and null the other. The
 * nine-argument constructor and Update choose the pair by comparing the country id with the United
 * States lookup id. Two formatters read the stored fields: a one-line search string built from
 * looked-up state and country ids, and a multi-line block ending in a city, state and zip line.
 */
using System.ComponentModel.DataAnnotations;
using System.Text;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Shared.Dtos;

namespace LorvoVel.Domain.Entities;

public class Address
{
    private string _gridCellSearchValue;

    public Address() { }

    /// <summary>
    /// US-style form: province and postal code are cleared whatever the country id, so only state
    /// and ZIP remain.
    /// </summary>
    public Address(
        int? countryId,
        string addressLine1,
        string addressLine2,
        string addressLine3,
        string city,
        int? statedId,
        string zipCode)
    {
        CountryId = countryId;
        AddressLine1 = addressLine1;
        AddressLine2 = addressLine2;
        AddressLine3 = addressLine3;
        City = city;
        StateId = statedId;
        ZipCode = zipCode;
        // International
        Province = null;
        PostalCode = null;
    }

    public Address(
        int? countryId,
        string addressLine1,
        string addressLine2,
        string addressLine3,
        string city,
        string province,
        string postalCode)
    {
        CountryId = countryId;
        AddressLine1 = addressLine1;
        AddressLine2 = addressLine2;
        AddressLine3 = addressLine3;
        City = city;
        // International
        Province = province;
        PostalCode = postalCode;
        // nulls
        StateId = null;
        ZipCode = null;       
    }

    public Address(
        int? countryId,
        string addressLine1,
        string addressLine2,
        string addressLine3,
        string city,
        int? statedId,
        string zipCode,
        string province,
        string postalCode)
    {
        CountryId = countryId;
        AddressLine1 = addressLine1;
        AddressLine2 = addressLine2;
        AddressLine3 = addressLine3;
        City = city;
        // A null country id, or any id other than the United States one, takes the international
        // branch and drops the state and ZIP arguments.
        if (CountryId.Equals(Country.UnitedStates.Id))
        {
            StateId = statedId;
            ZipCode = zipCode;
            Province = null;
            PostalCode = null;
        }
        else
        {
            Province = province;
            PostalCode = postalCode;
            // nulls
            StateId = null;
            ZipCode = null;
        }
    }

    public int? StateId { get; private set; }
    public int? CountryId { get; private set; }

    public string GridCellSearchValue
    {
        get
        {
            // State and country are resolved from the static lookup values by id, not from the
            // State and Country navigation properties.
            var state = StateId == null ? null : LookupEntityBase.FromStaticValue<State>(StateId.Value);
            var country = CountryId == null ? null: LookupEntityBase.FromStaticValue<Country>(CountryId.Value);
            return $"{AddressLine1} {string.Concat(AddressLine2?.Append(' ') ?? "")}{City}, {country?.Name ?? ""} {state?.ShortName ?? Province} {ZipCode ?? PostalCode} {AddressLine3}";
        }
        set => _gridCellSearchValue = value;
    }
    public Country Country { get; private set; }

    [StringLength(30)]
    public string AddressLine1 { get; private set; }

    [StringLength(30)]
    public string AddressLine2 { get; private set; }

    [StringLength(30)]
    public string AddressLine3 { get; private set; }

    [StringLength(20)]
    public string City { get; private set; }

    public State State { get; private set; }

    [StringLength(30)]
    public string Province { get; private set; }

    [StringLength(10)]
    public string ZipCode { get; private set; }

    [StringLength(10)]
    public string PostalCode { get; private set; }

    public string CityStateZipCode => GetCityStateZipCode();

    /// <summary>
    /// Reads the State navigation property, falling back to Province when it is null. When both are
    /// missing the state part is " ", which the whitespace check empties. Example: City " Ames ",
    /// ShortName "IA", ZipCode "50010" gives "Ames, IA 50010".
    /// </summary>
    private string GetCityStateZipCode()
    {
        var state = (State?.ShortName ?? Province) + " ";
        state = string.IsNullOrWhiteSpace(state) ? string.Empty : state;
        var city = string.IsNullOrWhiteSpace(City) ? null : City.Trim() + ", ";
        var cityState = city + state + (ZipCode ?? PostalCode);
        return string.IsNullOrEmpty(cityState) ? string.Empty : cityState;
    }

    /// <summary>
    /// Each non-empty part goes on its own line, so a non-empty result ends with a line break, and
    /// an address with no parts yields an empty string.
    /// </summary>
    public string GetAddress()
    {
        StringBuilder sb = new StringBuilder();
        if (!string.IsNullOrEmpty(AddressLine1)) sb.AppendLine(AddressLine1);
        if (!string.IsNullOrEmpty(AddressLine2)) sb.AppendLine(AddressLine2);
        if (!string.IsNullOrEmpty(AddressLine3)) sb.AppendLine(AddressLine3);
        var cityStateZipCode = GetCityStateZipCode();
        if (!string.IsNullOrEmpty(cityStateZipCode)) sb.AppendLine(cityStateZipCode);
        return sb.ToString();
    }

    /// <summary>
    /// Uses the same US-or-international split as the nine-argument constructor, keyed on the DTO's
    /// country id. A null DTO country clears CountryId and takes the international branch. The
    /// Country navigation property is not set.
    /// </summary>
    public void Update(AddressDto dto)
    {
        CountryId = dto.Country?.Id;
        AddressLine1 = dto.AddressLine1;
        AddressLine2 = dto.AddressLine2;
        AddressLine3 = dto.AddressLine3;
        City = dto.City;
        if (dto.Country?.Id == Country.UnitedStates.Id)
        {
            StateId = dto.StateId;
            ZipCode = dto.ZipCode;
            Province = null;
            PostalCode = null;
        }
        else
        {
            Province = dto.Province;
            PostalCode = dto.PostalCode;
            // nulls
            StateId = null;
            ZipCode = null;
        }
    }
}
