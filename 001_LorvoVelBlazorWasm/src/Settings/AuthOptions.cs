/*
 * Sign-in settings for the configuration section named by ConfigKey: authority, client id and
 * audience.
 */
namespace LorvoVel.BlazorWasm.Settings;

public class AuthOptions
{
	public const string ConfigKey = "Auth";
	public string Authority { get; set; }
	public string ClientId { get; set; }
	public string Audience { get; set; }
}
