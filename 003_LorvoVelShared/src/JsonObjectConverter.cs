/*
 * Converts untyped object values to and from JSON. Read maps JSON numbers, booleans and strings
 * onto long, decimal, bool, DateTime or string. Write handles the reverse, unwraps IFilterArgument
 * by recursing on its FilterValue, and writes other date-parsable objects as text in
 * SharedConstants.DefaultDateTimeFormat.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LorvoVel.Shared
{
    public class JsonObjectConverter : JsonConverter<object>
    {
        public override object Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Number)
            {
                // Whole numbers that fit a long come back as long, and fractions or larger values
                // fall through to decimal: 5 gives 5L, 5.25 gives 5.25m. A number that fits
                // neither, such as 1e400, ends at the throw.
                if (reader.TryGetInt64(out var l))
                    return l;

                if (reader.TryGetDecimal(out var d))
                    return d;
            }

            if (reader.TokenType == JsonTokenType.True)
                return true;

            if (reader.TokenType == JsonTokenType.False)
                return false;

            if (reader.TokenType == JsonTokenType.String)
            {
                string val = reader.GetString();
                // Only exact month/day/four-digit-year text becomes a DateTime; any other string,
                // including one with a time part, is returned as is.
                if (DateTime.TryParseExact(val, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None,
                        out DateTime date))
                    return date;

                return val;
            }

            // Arrays and objects reach here, because no branch above handles their tokens.
            throw new JsonException($"Invalid type {reader.TokenType}");
        }

        public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
        {
            if (value is string str)
            {
                writer.WriteStringValue(str);
                return;

            }

            if (value is decimal @decimal)
            {
                writer.WriteNumberValue(@decimal);
                return;
            }

            if (value is long l)
            {
                writer.WriteNumberValue(l);
                return;
            }

            if (value is int i)
            {
                writer.WriteNumberValue(i);
                return;
            }

            if (value is short s)
            {
                writer.WriteNumberValue(s);
                return;
            }

            if (value is bool b)
            {
                writer.WriteBooleanValue(b);
                return;
            }

            // Null gets this far because each is-pattern above is false for null.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            if (value is IFilterArgument filterArgument)
            {
                Write(writer,filterArgument.FilterValue, options);
                return;
            }
       
            // The fallback takes values such as DateTime whose text parses as a date and rewrites
            // them in the shared date-time pattern. Any other unhandled type ends at the throw.
            var text = value.ToString();
            if (!string.IsNullOrEmpty(text) && DateTime.TryParse(value.ToString(), out var d) )
            {
                text = d.ToString(SharedConstants.DefaultDateTimeFormat);
                // Re-enters Write with a string, so the date goes out through WriteStringValue.
                Write(writer, text, options);
                return;
            }
            throw new InvalidOperationException("Directly writing object not supported.");

        }
    }
}
