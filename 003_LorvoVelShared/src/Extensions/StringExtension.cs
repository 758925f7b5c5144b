// String helpers for US zip codes: the input mask and the display form.
namespace LorvoVel.Shared.Extensions;

public static class StringExtension
{
    /// <summary>
    /// Five digits with an optional +4 part, for masked text boxes (the value keeps only the digits).
    /// </summary>
    public static string UsZipCodeMask = "00000-9999";

    /// <summary>
    /// Shows a US zip code held as digits: "123456789" gives "12345-6789"; a zero +4 part is hidden
    /// ("12345") unless hidden is false. Codes of other countries (country id other than 1) and text
    /// that is not 9 digits are returned unchanged.
    /// </summary>
    public static string? ToMaskedZipCode(this string? zipCode, int? countryId = null, bool hidden = true)
    {
        if (countryId is not null and not 1 || zipCode?.Length != 9 || !zipCode.All(char.IsDigit))
        {
            return zipCode;
        }

        var plusFour = zipCode[5..];
        return hidden && plusFour == "0000" ? zipCode[..5] : $"{zipCode[..5]}-{plusFour}";
    }

    /// <summary>
    /// The text without the characters a file name can't hold on any usual system (control characters, \ / : * ? " < > |).
    /// </summary>
    public static string RemoveInvalidFileNameChars(this string value) =>
        new(value.Where(c => !char.IsControl(c) && !"\\/:*?\"<>|".Contains(c)).ToArray());

    /// <summary>
    /// The text cut to at most maxLength characters.
    /// </summary>
    public static string LimitLength(this string value, int maxLength) =>
        value.Length > maxLength ? value[..maxLength] : value;
}
