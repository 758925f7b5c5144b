/*
 * Holds the report API base address for the configuration section named by ConfigKey.
 */
namespace LorvoVel.BlazorWasm.Settings;

public class ReportOptions
{
	public const string ConfigKey = "Report";
	public string ApiBaseUrl { get; set; }
}
