using System;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using RentaRa.Variables;

namespace RentaRa.Validation
{
    /// <summary>
    /// The typed text, or the stored number, is a number between the variable's Min and Max
    /// (each bound only where it is set).
    /// </summary>
    public class DoubleValidationRule : ValidationRule
    {
        private readonly BaseVariable variable;

        public DoubleValidationRule(DoubleVariable variable)
        {
            this.variable = variable;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double number;
            if (value is double || value is int)
            {
                number = Convert.ToDouble(value);
            }
            else if (!double.TryParse(Convert.ToString(value, cultureInfo), NumberStyles.Float, cultureInfo, out number))
            {
                return new ValidationResult(false, "The value is not a number");
            }
            return CheckRange(variable, number);
        }

        /// <summary>
        /// The number lies between the variable's Min and Max, each where it is set.
        /// </summary>
        internal static ValidationResult CheckRange(BaseVariable variable, double number)
        {
            if (!double.IsNaN(variable.Min) && number < variable.Min)
            {
                return new ValidationResult(false, "The value is less than the minimum " + variable.Min);
            }
            if (!double.IsNaN(variable.Max) && number > variable.Max)
            {
                return new ValidationResult(false, "The value is greater than the maximum " + variable.Max);
            }
            return ValidationResult.ValidResult;
        }
    }

    /// <summary>
    /// The typed text, or the stored number, is a whole number between Min and Max.
    /// </summary>
    public class Int32ValidationRule : ValidationRule
    {
        private readonly Int32Variable variable;

        public Int32ValidationRule(Int32Variable variable)
        {
            this.variable = variable;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int number;
            if (value is int)
            {
                number = (int)value;
            }
            else if (!int.TryParse(Convert.ToString(value, cultureInfo), NumberStyles.Integer, cultureInfo, out number))
            {
                return new ValidationResult(false, "The value is not a whole number");
            }
            return DoubleValidationRule.CheckRange(variable, number);
        }
    }

    /// <summary>
    /// The path names an existing file.
    /// </summary>
    public class FileChooserValidationRule : ValidationRule
    {
        public FileChooserValidationRule(FileChooserVariable variable)
        {
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return File.Exists(value as string)
                ? ValidationResult.ValidResult
                : new ValidationResult(false, "The file does not exist");
        }
    }
}
