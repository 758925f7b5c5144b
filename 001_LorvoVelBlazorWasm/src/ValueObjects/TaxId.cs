/*
 * Holds a tax id for display. If the text parses as a long and a mask is given, it is formatted
 * with that format string; otherwise the text is kept unchanged.
 */
namespace LorvoVel.BlazorWasm.ValueObjects;

public class TaxId
{
    public TaxId(string taxId, string? mask)
    {
        var isTaxNumber = long.TryParse(taxId, out var number);
        Value = isTaxNumber ? mask is null ? taxId : number.ToString(mask) : taxId;
    }

    public string Value { get; }

    public override string ToString()
    {
        return Value;
    }
}
