/*
 * Validation rule for WPF bindings. It parses the input with the binding culture's number format
 * and rejects numbers below Minimum or above Maximum.
 */
using System.Globalization;
using System;
using System.Windows.Controls;

namespace UserInterface.View
{

    public class RangeValidationRule : ValidationRule
    {
        #region PROPERTIES

        /// <summary>
        /// Both bounds default to 0 unless set, in which case only 0 passes.
        /// </summary>
        public virtual double Maximum
        {
            get; set;
        }

        public virtual double Minimum
        {
            get; set;
        }

        #endregion PROPERTIES

        /// <summary>
        /// Determines whether the value is in the range.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="cultureInfo">The culture.</param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double? number = DrasaVan.Converters.Converter.ToDoubleOrNull(value, cultureInfo.NumberFormat);

            if (number.HasValue)
            {
                // Both bounds are inclusive; with Minimum 0 and Maximum 10, the value 10 passes
                // and 10.5 fails.
                if (number.Value < Minimum)
                {
                    return new ValidationResult(false, "The value is less than the minimum");
                }

                if (number.Value > Maximum)
                {
                    return new ValidationResult(false, "The value is greater than the maximum");
                }
            }

            return new ValidationResult(true, null);
        }
    }

}
