/*
 * Gives the previous, current and next processing dates plus whether the current day has started.
 * The three DateOnly values are serialized through DateOnlyJsonConverter, and all properties are
 * init-only.
 */
using System;
using System.Text.Json.Serialization;
using LorvoVel.Shared.Converters;

namespace LorvoVel.Shared.Dtos.Org;

public class ProcessingDateDto
{
    [JsonConverter(typeof(DateOnlyJsonConverter))]
    public DateOnly Previous{ get; init; }
    [JsonConverter(typeof(DateOnlyJsonConverter))]
    public DateOnly Current { get; init; }
    [JsonConverter(typeof(DateOnlyJsonConverter))]
    public DateOnly Next { get; init; }
    /// <summary>
    /// Has been started or not
    /// </summary>
    public bool IsCurrentDayStarted { get; init; }
}
