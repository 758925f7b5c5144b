/*
 * Tracks the previous, current and next processing days and whether the current day has started;
 * each date goes through the DateOnly JSON converter.
 */
using System.Text.Json.Serialization;
using LorvoVel.Shared.Converters;

namespace LorvoVel.Domain.Entities.Org;

public class ProcessingDate
{
  [JsonConverter(typeof(DateOnlyJsonConverter))]
  public DateOnly Previous { get; set; }

  [JsonConverter(typeof(DateOnlyJsonConverter))]
  public DateOnly Current { get; set; }

  [JsonConverter(typeof(DateOnlyJsonConverter))]
  public DateOnly Next { get; set; }

  public bool IsCurrentDayStarted { get; set; }
}
