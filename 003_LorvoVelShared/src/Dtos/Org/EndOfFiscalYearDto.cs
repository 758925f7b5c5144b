using System;
using System.Text.Json.Serialization;
using LorvoVel.Shared.Converters;

namespace LorvoVel.Shared.Dtos.Org;

public class EndOfFiscalYearDto
{
    /// <summary>
    /// DateOnly: The date for which the end of the fiscal year is to be determined
    /// </summary>
    [JsonConverter(typeof(DateOnlyJsonConverter))]
    public DateOnly Date { get; init; }
}
