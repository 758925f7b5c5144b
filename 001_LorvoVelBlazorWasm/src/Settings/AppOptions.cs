/*
 * Settings for the configuration section named by ConfigKey, including a notifications interval
 * counted in milliseconds.
 */
namespace LorvoVel.BlazorWasm.Settings;

public class AppOptions
{
	public const string ConfigKey = "App";
	public string ApiBaseUrl { get; set; }
	public int UnreadNotificationsInterval { get; set; } = 30_000; // 30 seconds by default
	public string AppTitle { get; set; }
}
