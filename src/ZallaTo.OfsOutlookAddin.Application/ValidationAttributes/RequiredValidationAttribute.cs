/*
 * Requires a non-empty string. Null, any non-string value and the empty string all fail with the
 * same resource message.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZallaTo.OfsOutlookAddin.Application.Properties;

namespace ZallaTo.OfsOutlookAddin.Application.ValidationAttributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RequiredValidationAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return new ValidationResult(Resources.ValidationAttributes_RequiredValidationAttribute);
            }

            // A non-null value of another type, such as an int, is rejected here too.
            if (!(value is string str))
            {
                return new ValidationResult(Resources.ValidationAttributes_RequiredValidationAttribute);
            }

            // A whitespace-only string such as " " passes, because only null and empty are
            // checked.
            if (string.IsNullOrEmpty(str))
            {
                return new ValidationResult(Resources.ValidationAttributes_RequiredValidationAttribute);
            }

            return ValidationResult.Success;
        }
    }
}
