using System;
using System.Globalization;

namespace DrasaVan.Converters
{
    /// <summary>
    /// Culture-independent number formats and text conversions.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Format for numbers shown as text in books and sheets: en-US, without the user's overrides.
        /// </summary>
        public static readonly NumberFormatInfo NumberFormat = new CultureInfo("en-US", false).NumberFormat;

        /// <summary>
        /// Format for files read and written by programs, such as TRNSYS decks: "." decimal, no grouping.
        /// </summary>
        public static readonly NumberFormatInfo NumberFormatDev = CultureInfo.InvariantCulture.NumberFormat;

        /// <summary>
        /// Parses a member name or its number into the enum T.
        /// </summary>
        public static T ToEnum<T>(string value) where T : struct
        {
            return (T)Enum.Parse(typeof(T), value.Trim(), true);
        }

        /// <summary>
        /// Gives the value as a double, or null when it is no number in the given format.
        /// </summary>
        public static double? ToDoubleOrNull(object value, IFormatProvider provider)
        {
            if (value == null)
            {
                return null;
            }
            if (value is double || value is int)
            {
                return System.Convert.ToDouble(value);
            }
            double result;
            if (double.TryParse(value.ToString(), NumberStyles.Float | NumberStyles.AllowThousands, provider, out result))
            {
                return result;
            }
            return null;
        }
    }
}
