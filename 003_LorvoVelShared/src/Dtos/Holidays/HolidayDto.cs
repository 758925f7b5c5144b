/*
 * Describes one holiday by type, date and name, optionally tied to a security; its init-only
 * setters can be filled during deserialization but not changed afterwards.
 */
using System;
using System.Text.Json.Serialization;
using LorvoVel.Shared.Converters;

namespace LorvoVel.Shared.Dtos.Holidays;

public class HolidayDto
{
    public int Id { get; init; }

    public int TypeId { get; init; }

    [JsonConverter(typeof(DateOnlyJsonConverter))]
    public DateOnly Date { get; init; }

    public string Name { get; init; }

    public int? SecurityId { get; init; }
}
