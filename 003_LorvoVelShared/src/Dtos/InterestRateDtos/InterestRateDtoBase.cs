/*
 * Shared fields of a daily interest-rate entry: id, day, factor and security.
 */
using System;
using System.Text.Json.Serialization;
using LorvoVel.Shared.Converters;

namespace LorvoVel.Shared.Dtos.InterestRateDtos;

public abstract class InterestRateDtoBase
{
    public int Id { get; set; }

    /// <summary>
    /// System.Text.Json in .NET 6 cannot handle DateOnly on its own, so this converter reads and
    /// writes the day.
    /// </summary>
    [JsonConverter(typeof(DateOnlyJsonConverter))]
    public DateOnly Day { get; set; }

    public decimal Factor { get; set; }

    public int SecurityId { get; set; }
}
