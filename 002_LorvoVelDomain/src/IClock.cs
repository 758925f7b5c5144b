namespace LorvoVel.Domain
{
    /// <summary>
    /// Source of the current time, so that "now" can be pinned in tests.
    /// </summary>
    public interface IClock
    {
        DateTimeOffset UtcNow { get; }
    }
}
