/*
 * Converts DateOnly to and from JSON strings. Writing always uses the fixed yyyy-MM-dd pattern.
 * Reading accepts any form that DateOnly.Parse accepts in the invariant culture, so the server's
 * locale never changes how month and day are read.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LorvoVel.Shared.Converters;

/// <summary>
/// Writes and reads a DateOnly as "yyyy-MM-dd".
/// </summary>
public class DateOnlyJsonConverter : JsonConverter<DateOnly>
{
    private const string Format = "yyyy-MM-dd";

    /// <summary>
    /// A JSON null or a non-string token throws here instead of giving a default date.
    /// </summary>
    public override DateOnly Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        DateOnly.Parse(reader.GetString()!, CultureInfo.InvariantCulture);

    public override void Write(Utf8JsonWriter writer, DateOnly value, JsonSerializerOptions options) =>
        writer.WriteStringValue(value.ToString(Format, CultureInfo.InvariantCulture));
}
