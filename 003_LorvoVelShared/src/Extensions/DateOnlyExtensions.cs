namespace LorvoVel.Shared.Extensions;

public static class DateOnlyExtensions
{
    /// <summary>
    /// The date at midnight.
    /// </summary>
    public static DateTime ToDateTime(this DateOnly date) => date.ToDateTime(TimeOnly.MinValue);
}
