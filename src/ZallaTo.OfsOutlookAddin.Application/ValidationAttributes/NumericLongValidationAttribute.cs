/*
 * Checks that a property holds a whole number that fits in a long. Null passes. The runtime type
 * must be exactly string, int or long, so other types fail at once. Int and long values pass
 * without further checks, and strings must parse as a long unless they are empty.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using ZallaTo.OfsOutlookAddin.Application.Properties;

namespace ZallaTo.OfsOutlookAddin.Application.ValidationAttributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class NumericLongValidationAttribute : ValidationAttribute
    {
        private static readonly Type[] s_available_types = new Type[]
        {
            typeof(string),
            typeof(int),
            typeof(long),
        };

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return ValidationResult.Success;
            }

            // This compares exact runtime types, so a boxed short, double or decimal fails even
            // when its value is whole.
            if (s_available_types.Any(t => t == value.GetType()) == false)
            {
                return new ValidationResult(Resources.ValidationAttributes_NumericLongValidationAttribute);
            }
            if (value is string str)
            {
                // With the default parsing, "123" passes, while "1.5" and "9223372036854775808"
                // (one past long.MaxValue) fail.
                if (!string.IsNullOrEmpty(str) && !long.TryParse(str, out _))
                {
                    return new ValidationResult(Resources.ValidationAttributes_NumericLongValidationAttribute);
                }
            }

            return ValidationResult.Success;
        }
    }
}
