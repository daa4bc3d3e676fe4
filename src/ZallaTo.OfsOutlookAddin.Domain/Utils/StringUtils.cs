/*
 * Formats byte counts with binary units and compares strings treating null as empty.
 */
using System;
using System.Collections.ObjectModel;
using Resources = ZallaTo.OfsOutlookAddin.Domain.Properties.Resources;

namespace ZallaTo.OfsOutlookAddin.Domain.Utils
{
    public static class  StringUtils
    {
        private static readonly ReadOnlyCollection<string> s_byte_unit_prefix = new ReadOnlyCollection<string>(new string[] {"KB", "MB", "GB", "TB"});
        public static string ToHumanReadableByteSize(long size) {
            long unit = 1024;
            foreach (var prefix in s_byte_unit_prefix){
                // Switches unit before a value reaches 1000 of the current one. Example: 512,000
                // bytes gives 500.00 KB, and 2,000,000 exceeds 1,024,000, so it becomes 1.91 MB.
                // Counts under 1024 still show in KB, such as 0.50 KB.
                if (size < unit * 1000) {
                    var rem = size % unit;
                    var human_readable_size = (size - rem) / unit + decimal.Divide(rem, unit);  
                    return String.Format("{0:0.00} {1}", human_readable_size, prefix);
                }
                unit *= 1024;
            }
            return String.Format("{0} Byte", size);
        }

        public static bool IsChanged(this string a, string b)
        {
            return (a ?? "") != (b ?? "");
        }
    }
}
