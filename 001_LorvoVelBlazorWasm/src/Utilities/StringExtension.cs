/*
 * String, decimal and date formatting helpers for display, mostly substituting a dash for missing
 * values.
 */
namespace LorvoVel.BlazorWasm.Utilities
{
    public static class StringExtension
    {
        public static string PhoneMask = "000-000-0000";

        /// <summary>
        /// Only input that parses as a long is masked, so "5551234567" becomes "555-123-4567" and
        /// "1234" becomes "000-000-1234"; other text is returned unchanged.
        /// </summary>
        public static string ToMaskedPhone(this string number)
        {
            if (long.TryParse(number, out long tmp))
            {
                return tmp.ToString(PhoneMask);
            }
            return number;
        }

        public static object ToEmpty(this object value, string emptyValue = "—")
        {
            return value ?? emptyValue;
        }

        /// <summary>
        /// Unlike the object overload, this one also replaces an empty string, not just null.
        /// </summary>
        public static object ToEmpty(this string value, string emptyValue = "—")
        {
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }
            return emptyValue;
        }

        public static string ToDecimalString(this decimal value, string format = "0.00000")
        {
            return value.ToString(format);
        }

        public static string ToDecimalString(this decimal? value, string format = "0.00000", string emptyValue = "—")
        {
            if (!value.HasValue)
            {
                return emptyValue;
            }
            return value.Value.ToString(format);
        }

        public static string ToFarmDateFormat(this DateTime value)
        {
            return value.ToString("MM/dd/yyyy");
        }

        /// <summary>
        /// Everything before the first '?' is kept, so "a/b?x=1" gives "a/b", and a URL without '?'
        /// is returned whole.
        /// </summary>
        public static string GetUrlWithoutQueryString(this string url)
        {
            return url.Split('?')[0];
        }
    }
}
