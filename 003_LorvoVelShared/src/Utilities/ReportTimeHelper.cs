namespace LorvoVel.Shared.Utilities;

public static class ReportTimeHelper
{
    /// <summary>
    /// The local date and time a report is run at, to the second.
    /// </summary>
    public static (DateOnly, TimeOnly) GetRunDateTime()
    {
        var now = DateTime.Now;
        return (DateOnly.FromDateTime(now), new TimeOnly(now.Hour, now.Minute, now.Second));
    }
}
