/*
 * Checks that a string property is a proxy address written as plain http plus a host name. Null
 * and empty strings pass, and any non-string value fails.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using ZallaTo.OfsOutlookAddin.Application.Properties;

namespace ZallaTo.OfsOutlookAddin.Application.ValidationAttributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ProxyURLValidationAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return ValidationResult.Success;
            }

            if (!(value is string str))
            {
                return new ValidationResult(Resources.ValidationAttributes_ProxyURLValidationAttribute);
            }

            var pattern = @"^http://[\w._-]+$";
            if (!string.IsNullOrEmpty(str) &&
                !Regex.IsMatch(str, pattern))
            {
                return new ValidationResult(Resources.ValidationAttributes_ProxyURLValidationAttribute);
            }

            return ValidationResult.Success;
        }
    }
}
