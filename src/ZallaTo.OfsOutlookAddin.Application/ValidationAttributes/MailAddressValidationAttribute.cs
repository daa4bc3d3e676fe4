/*
 * Checks that a string property holds a mail address made only of ASCII letters, digits and the
 * listed symbols. Null and empty strings pass, so only a presence check can reject them. Any
 * non-string value fails with the resource message.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using ZallaTo.OfsOutlookAddin.Application.Properties;

namespace ZallaTo.OfsOutlookAddin.Application.ValidationAttributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class MailAddressValidationAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return ValidationResult.Success;
            }

            if (!(value is string str))
            {
                return new ValidationResult(Resources.ValidationAttributes_MailAddressValidationAttribute);
            }

            // XXX: 半角英数記号の判定。対象:
            // 大文字小文字アルファベット、"." ".!#$%&'*+/=?^_`{|}~-"
            var pattern = @"^[a-zA-Z0-9.!#$%&'*+\/=?^_`{|}~-]+@[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?(?:\.[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?)*$";
            // The pattern needs one or more allowed characters, an @, then dot-separated labels
            // that each start and end with a letter or digit and run 1 to 63 characters, so
            // "a.b@x-y.jp" passes and "a@-x.jp" fails.
            if (!string.IsNullOrEmpty(str) &&
                !Regex.IsMatch(str, pattern))
            {
                return new ValidationResult(Resources.ValidationAttributes_MailAddressValidationAttribute);
            }

            return ValidationResult.Success;
        }
    }
}
