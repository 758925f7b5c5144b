/*
 * Formats phone-number values for composite formatting. GetFormat returns this instance as the
 * ICustomFormatter. Format rewrites a 10-character value, or the part after a leading "+code "
 * prefix, by parsing it as a long and applying a digit pattern such as (###) ###-####.
 */
using System;
using System.Collections.Generic;

namespace LorvoVel.Shared
{
    public class PhoneFormatter : IFormatProvider, ICustomFormatter
    {
        /// <summary>
        /// Used as string.Format(new PhoneFormatter(), DefaultFormat, value); the text after the
        /// colon reaches Format as its format argument.
        /// </summary>
        public const string DefaultFormat = "{0:(###) ###-####}";

        public object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter))
                return this;
            return null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            format = format ?? "(###) ###-####"; //empty string then return whole numberstring

            if (arg == null)
                return string.Empty;

            var phoneNumber = arg.ToString();

            if (phoneNumber == null) return string.Empty;

            // "+1 5551234567" splits into "+1 " and "5551234567", giving "+1 (555) 123-4567".
            // IndexOf(' ') > 1 requires at least one character between the + and the space.
            if (phoneNumber.StartsWith("+") && phoneNumber.IndexOf(' ') > 1)
            {
                var countryCode = phoneNumber.Substring(0, phoneNumber.IndexOf(' ') + 1);
                phoneNumber = phoneNumber.Remove(0, countryCode.Length);
                phoneNumber = $"{countryCode}{GetFormattedPhoneNumber(phoneNumber, format)}";
            }
            // Only exactly 10 characters are reformatted: "5551234567" becomes "(555) 123-4567",
            // while "555-1234" is returned unchanged.
            if (phoneNumber.Length == 10)
                phoneNumber = GetFormattedPhoneNumber(phoneNumber, format);

            return phoneNumber;
        }

        private string GetFormattedPhoneNumber(string phoneNumber, string format)
        {
            var l = 0L;
            // Non-numeric text of the right length, such as "555-123-45", fails the parse and
            // comes back unchanged.
            if (long.TryParse(phoneNumber, out l))
            {
                phoneNumber = l.ToString(format);
            }

            return phoneNumber;
        }
    }
}
