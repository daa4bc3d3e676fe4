/*
 * Rejects string values longer than MaxLength characters. Null and empty strings pass, and any
 * non-string value fails.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZallaTo.OfsOutlookAddin.Application.Properties;

namespace ZallaTo.OfsOutlookAddin.Application.ValidationAttributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class MaxLengthValidationAttribute : ValidationAttribute
    {
        /// <summary>
        /// Left unset in the attribute usage, this is 0, and then every non-empty string fails.
        /// </summary>
        public int MaxLength { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return ValidationResult.Success;
            }

            string str = value as string;
            if (str == null)
            {
                return new ValidationResult(Resources.ValidationAttributes_MaxLengthValidationAttribute);
            }

            // Length counts UTF-16 code units, so with MaxLength 5 "abcde" passes and "abcdef"
            // fails.
            if (!string.IsNullOrEmpty(str) && (str.Length > MaxLength))
            {
                return new ValidationResult(Resources.ValidationAttributes_MaxLengthValidationAttribute);
            }

            return ValidationResult.Success;
        }
    }
}
