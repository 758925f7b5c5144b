/*
 * Holds the idle timeout in milliseconds; unlike the other settings, it declares no ConfigKey.
 */
namespace LorvoVel.BlazorWasm.Settings;

public class ClientAppOptions
{
    public int IdleTimeoutMilliseconds { get; set; } = (int) TimeSpan.FromMinutes(30).TotalMilliseconds; // 30 minutes by default
}
