namespace ZallaTo.OfsOutlookAddin.Domain.Extensions
{
    public static class StringExtensions
    {
        public static string CapitalizeFirstLetter(this string str)
        {
            if (string.IsNullOrEmpty(str)) { return str; }
            return char.ToUpperInvariant(str[0]) + str.Substring(1);
        }
    }
}
