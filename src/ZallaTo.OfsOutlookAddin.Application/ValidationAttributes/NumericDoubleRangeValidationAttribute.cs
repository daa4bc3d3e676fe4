/*
 * Checks that a numeric property, or a numeric string, lies between MinValue and MaxValue
 * inclusive. Null and empty strings pass. String, int, long and double values are each turned into
 * a double and handed to a shared range check. Any other type, or a string that does not parse,
 * fails with the resource message.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZallaTo.OfsOutlookAddin.Application.Properties;

namespace ZallaTo.OfsOutlookAddin.Application.ValidationAttributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class NumericDoubleRangeValidationAttribute : ValidationAttribute
    {
        /// <summary>
        /// Both bounds default to 0 when not set, which accepts only zero.
        /// </summary>
        public double MinValue { get; set; }
        public double MaxValue { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return ValidationResult.Success;
            }

            if (value is string strValue)
            {
                if (string.IsNullOrEmpty(strValue))
                {
                    return ValidationResult.Success;
                }

                // Parsing uses the current culture, so the decimal separator depends on the user's
                // settings. A string that does not parse falls through to the failure at the end
                // of the method.
                if (double.TryParse(strValue, out var result))
                {
                    return IsInRange(result, MinValue, MaxValue);
                }
            }
            else if (value is int intValue)
            {
                return IsInRange(intValue, MinValue, MaxValue);
            }
            else if (value is long longValue)
            {
                // Converting to double rounds long values whose magnitude is above 2^53.
                return IsInRange(longValue, MinValue, MaxValue);
            }
            else if (value is double doubleValue)
            {
                return IsInRange(doubleValue, MinValue, MaxValue);
            }

            // Reached for unparsable strings and for any other type, such as float or decimal.
            return new ValidationResult(Resources.ValidationAttributes_NumericDoubleRangeValidationAttribute);
        }

        private static ValidationResult IsInRange(double v, double left, double right)
        {
            // With left 1 and right 10, both 1 and 10 pass and 10.5 fails. NaN always fails,
            // because every comparison with it is false.
            if (left <= v && v <= right)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(Resources.ValidationAttributes_NumericDoubleRangeValidationAttribute);
        }
    }
}
