/*
 * Checks each of the application's validation attributes against accepted and refused sample
 * inputs, through a helper that tells whether an attribute passes a value.
 */
using System.ComponentModel.DataAnnotations;
using Xunit;
using ZallaTo.OfsOutlookAddin.Application.ValidationAttributes;

namespace ZallaTo.OfsOutlookAddin.Tests
{
    public class ValidationAttributeTests
    {
        /// <summary>
        /// GetValidationResult returns ValidationResult.Success when the value passes, and a
        /// throwaway object stands in for the validated instance.
        /// </summary>
        private static bool Valid(ValidationAttribute attribute, object value) =>
            attribute.GetValidationResult(value, new ValidationContext(new object())) == ValidationResult.Success;

        [Fact]
        public void Attributes_AcceptAndRefuseAsTheirRulesSay()
        {
            var mail = new MailAddressValidationAttribute();
            // Empty and null pass here, so requiring a value is left to
            // RequiredValidationAttribute, which refuses both below.
            Assert.True(Valid(mail, "taro.yamada+ofs@mail.example.co.jp") && Valid(mail, "") && Valid(mail, null));
            Assert.False(Valid(mail, "taro@") || Valid(mail, "太郎@example.com") || Valid(mail, "taro@-example.com"));

            var proxyURL = new ProxyURLValidationAttribute();
            Assert.True(Valid(proxyURL, "http://proxy.example.local") && Valid(proxyURL, ""));
            // Only an http URL with no port passes: https, an explicit port and a bare host name
            // all fail.
            Assert.False(Valid(proxyURL, "https://proxy") || Valid(proxyURL, "http://proxy:8080") || Valid(proxyURL, "proxy"));

            var numeric = new NumericLongValidationAttribute();
            var port = new NumericDoubleRangeValidationAttribute { MinValue = 1, MaxValue = 65535 };
            // The range is inclusive at both ends, and the port attribute also takes a number such
            // as 443, not only text.
            Assert.True(Valid(numeric, "8080") && Valid(port, "1") && Valid(port, "65535") && Valid(port, 443));
            Assert.False(Valid(numeric, "80.5") || Valid(numeric, "port") || Valid(port, "0") || Valid(port, "65536") || Valid(port, "port"));

            var required = new RequiredValidationAttribute();
            Assert.True(Valid(required, "x"));
            Assert.False(Valid(required, "") || Valid(required, null));

            // The limit is inclusive: 3 characters pass and 4 fail.
            var maxLength = new MaxLengthValidationAttribute { MaxLength = 3 };
            Assert.True(Valid(maxLength, "abc"));
            Assert.False(Valid(maxLength, "abcd"));
        }
    }
}
