/*
 * Converts TimeOnly to and from JSON strings. Writing always uses the 24-hour HH:mm:ss pattern.
 * Reading accepts any form that TimeOnly.Parse accepts in the invariant culture.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LorvoVel.Shared.Converters;

/// <summary>
/// Writes and reads a TimeOnly as "HH:mm:ss".
/// </summary>
public class TimeOnlyJsonConverter : JsonConverter<TimeOnly>
{
    private const string Format = "HH:mm:ss";

    public override TimeOnly Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        TimeOnly.Parse(reader.GetString()!, CultureInfo.InvariantCulture);

    /// <summary>
    /// The pattern drops fractions of a second, so a round trip through JSON can change a value by
    /// up to one second.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, TimeOnly value, JsonSerializerOptions options) =>
        writer.WriteStringValue(value.ToString(Format, CultureInfo.InvariantCulture));
}
