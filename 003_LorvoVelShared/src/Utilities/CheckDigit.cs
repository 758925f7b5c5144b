namespace LorvoVel.Shared.Utilities;

/// <summary>
/// The check digit that ends an internal id (eight letters or digits and the digit), computed
/// with the modulus 10 "double add double" rule (letters count as 10 for A to 35 for Z).
/// </summary>
public static class CheckDigit
{
    public static bool HasValidCheckDigit(string id) =>
        id is { Length: > 1 } && id.All(char.IsLetterOrDigit) && Compute(id[..^1]) == id[^1];

    public static string AppendCheckDigit(string id) => id + Compute(id);

    private static char Compute(string id)
    {
        var sum = 0;
        for (var i = 0; i < id.Length; i++)
        {
            var c = char.ToUpperInvariant(id[i]);
            var value = char.IsDigit(c) ? c - '0' : c - 'A' + 10;
            if (i % 2 == 1) value *= 2;
            sum += value / 10 + value % 10;
        }
        return (char)('0' + (10 - sum % 10) % 10);
    }
}
