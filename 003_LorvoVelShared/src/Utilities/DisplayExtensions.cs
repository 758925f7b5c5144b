// Display conversions shared by the views: flags as Yes/No, picked dates to and from offsets.
namespace LorvoVel.Shared.Utilities;

/// <summary>
/// Display conversions the view models share: flags as Yes/No, and date pickers' local dates to and from
/// the DTOs' offsets.
/// </summary>
public static class DisplayExtensions
{
    public static string ToYesNo(this bool value) => value ? "Yes" : "No";

    /// <summary>
    /// The offset's local date and time, e.g. for a date picker; null stays null.
    /// </summary>
    public static DateTime? ToLocalDateTime(this DateTimeOffset? date) => date?.LocalDateTime;

    /// <summary>
    /// A picked date read as local time; null stays null.
    /// </summary>
    public static DateTimeOffset? ToDateTimeOffset(this DateTime? date) =>
        date.HasValue ? DateTime.SpecifyKind(date.Value, DateTimeKind.Local) : null;
}
