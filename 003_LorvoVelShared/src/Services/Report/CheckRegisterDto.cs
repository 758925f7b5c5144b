/*
 * Carries optional check numbers, a system date, and a run date and time that are init-only and
 * use custom JSON converters.
 */
using System.Text.Json.Serialization;
using LorvoVel.Shared.Converters;

namespace LorvoVel.Shared.Services.Report;

public class CheckRegisterDto
{
    public List<int>? CheckNumbers { get; set; }
    public DateTime SystemDate { get; set; }
    [JsonConverter(typeof(DateOnlyJsonConverter))]
    public DateOnly RunDate { get; init; }
    [JsonConverter(typeof(TimeOnlyJsonConverter))]
    public TimeOnly RunTime { get; init; }
}
