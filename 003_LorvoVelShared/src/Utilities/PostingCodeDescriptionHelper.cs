namespace LorvoVel.Shared.Utilities;

/// <summary>
/// The values a posting code's description template is filled with.
/// </summary>
public class PostingCodeDescriptionValues
{
    public int Year { get; set; }
    public DateTime MonthYear { get; set; }
}

public static class PostingCodeDescriptionHelper
{
    /// <summary>
    /// A posting code's description with its placeholders filled: "{Year}" with the year and
    /// "{MonthYear}" with the month and year ("March 2024").
    /// </summary>
    public static string GetDescription(string template, PostingCodeDescriptionValues values)
    {
        if (string.IsNullOrEmpty(template) || values == null) return template;
        return template
            .Replace("{Year}", values.Year.ToString())
            .Replace("{MonthYear}", values.MonthYear.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture));
    }
}
