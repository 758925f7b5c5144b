// Date helpers for values sent to the server.
namespace LorvoVel.Shared.Extensions;

public static class DateTimeExtensions
{
    /// <summary>
    /// The calendar date at midnight marked as UTC, so the date is sent unchanged whatever the browser's zone.
    /// </summary>
    public static DateTime ToUtcDate(this DateTime value) => DateTime.SpecifyKind(value.Date, DateTimeKind.Utc);

    /// <summary>
    /// The local date and time as UTC.
    /// </summary>
    public static DateTime ToUtcDateTime(this DateTime value) => value.ToUniversalTime();
}
