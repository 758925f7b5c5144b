/*
 * Null-tolerant string helpers for blank checks, splitting and joining, and for formatting digit
 * strings as SSN, phone and ZIP. The formatters return the input unchanged when it does not parse.
 */
namespace LorvoVel.Domain.Extensions
{
    public static class StringExtensions
    {
        public static bool IsEmpty(this string str, bool ignoreWhitespace = true) => ignoreWhitespace ? string.IsNullOrWhiteSpace(str) : string.IsNullOrEmpty(str);

        public static bool IsNotEmpty(this string str, bool ignoreWhitespace = true) => !str.IsEmpty(ignoreWhitespace);

        public static string? GetNonEmptyOrDefault(this string? str, string? defaultValue = null, bool ignoreWhitespace = true) => str.IsNotEmpty(ignoreWhitespace) ? str : defaultValue;

        /// <summary>
        /// With no separators given, it splits on comma, semicolon and space, then trims each part
        /// and drops blanks. So "a, b;;c" gives a, b and c, and null gives an empty array.
        /// </summary>
        public static IList<string> SplitEx(this string? source, params string[] separators) =>
            source == null
                ? Array.Empty<string>()
                : source.Split(separators.Any() ? separators : new[] { ",", ";", " "}, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => p.Trim()).Where(p => p.IsNotEmpty()).ToArray();

        /// <summary>
        /// Turns each object into text and joins the results. excludeNulls is passed on as
        /// excludeBlanks, so blank strings are dropped as well as nulls.
        /// </summary>
        public static string Concatenate<T>(this IEnumerable<T> objects, string separator = ", ", bool excludeNulls = true) => objects.Select(o => o?.ToString()).Concatenate(separator, excludeNulls);

        public static string Concatenate(this IEnumerable<string?> strings, string separator = ", ", bool excludeBlanks = true) => string.Join(separator, strings.Where<string?>(v => !excludeBlanks || v.IsNotEmpty()));

        /// <summary>
        /// Splits and rejoins the text, so "a,b ,c" becomes "a, b, c"; null stays null through
        /// Return.
        /// </summary>
        public static string? RecomposeList(this string? str, string splitSeparator = ",", string concatenationSeparator = ", ") =>
            str.Return(s => s.SplitEx(splitSeparator).Concatenate(concatenationSeparator));
        public static string? AsSsn(this string? source, bool businessForm = false)
        {
            // Only digit strings within int range are formatted. "012345678" parses to 12345678,
            // and the mask pads it back to "012-34-5678", or to "01-2345678" in business form.
            return int.TryParse(source, out var x) ? x.ToString(businessForm ? "00-0000000" : "000-00-0000") : source;
        }

        public static string? AsPhone(this string? source)
        {
            return long.TryParse(source, out var x) ? x.ToString("000-000-0000") : source;
        }

        public static string? AsZip(this string? source)
        {
            if (source is null)
            {
                return null;
            }

            if (int.TryParse(source, out var x))
            {
                // Nine digits such as 123456789 first format as "012345-6789". That splits into
                // 12345 and 6789, which rejoin as "12345-6789". A zero plus-four part is dropped
                // by HasValue, so 123450000 gives "12345", and 501 gives "00501".
                return x < 100000 ? x.ToString("00000") : x.ToString("000000-0000").SplitEx("-").Select(int.Parse).Where(p => p.HasValue()).Select((p, i) => p.ToString(i == 0 ? "00000" : "0000")).Concatenate("-");
            }

            return source;
        }

        public static int? ToNullableInt(this string? source)
        {
            if (int.TryParse(source, out var x))
            {
                return x;
            }

            return null;
        }

        public static bool ToBool(this string? source)
        {
            if (bool.TryParse(source, out var x))
            {
                return x;
            }

            return false;
        }
    }
}
