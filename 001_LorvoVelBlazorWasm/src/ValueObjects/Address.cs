/*
 * Turns an address DTO into display text. A null DTO is replaced by an empty one, so every
 * property is safe to read. Each line property maps null to an empty string. CityStateZipCode
 * folds city, state or province, and zip or postal code into one line, and ToString stacks the
 * non-empty lines.
 */
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Extensions;
using System.Text;

namespace LorvoVel.BlazorWasm.ValueObjects;

public class Address
{
    private readonly AddressDto _dto;

    public Address(AddressDto dto)
    {
        _dto = dto ?? new AddressDto();
    }

    public string AddressLine1 => _dto.AddressLine1 ?? string.Empty;

    public string AddressLine2 => _dto.AddressLine2 ?? string.Empty;

    public string AddressLine3 => _dto.AddressLine3 ?? string.Empty;

    public string CityStateZipCode
    {
        get
        {
            var city = string.IsNullOrWhiteSpace(_dto.City) ? null : $"{_dto.City}, ";
            // Province is used only when there is no State. With neither, this gives " ", which
            // the next line reduces to an empty string.
            var state = (_dto.State?.Name ?? _dto.Province) + " ";
            state = string.IsNullOrWhiteSpace(state) ? string.Empty : state;
            // A non-null ZipCode, masked for the country, takes precedence over PostalCode.
            var zipCode = _dto.ZipCode?.ToMaskedZipCode(_dto.Country?.Id) ?? _dto.PostalCode;
            var result = $"{city}{state}{zipCode}";
            return !string.IsNullOrEmpty(result) ? result : string.Empty;
        }
    }

    /// <summary>
    /// Each non-empty line is followed by a line break, so the result ends with one. If every part
    /// is empty, the result is an empty string.
    /// </summary>
    public override string ToString()
    {
        var builder = new StringBuilder();

        if (!string.IsNullOrEmpty(AddressLine1))
        {
            builder.AppendLine(AddressLine1);
        }

        if (!string.IsNullOrEmpty(AddressLine2))
        {
            builder.AppendLine(AddressLine2);
        }

        if (!string.IsNullOrEmpty(AddressLine3))
        {
            builder.AppendLine(AddressLine3);
        }

        if (!string.IsNullOrEmpty(CityStateZipCode))
        {
            builder.AppendLine(CityStateZipCode);
        }

        return builder.ToString();
    }
}
