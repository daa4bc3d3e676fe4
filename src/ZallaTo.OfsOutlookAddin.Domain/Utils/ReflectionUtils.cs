/*
 * Resolves short property paths on an object by reflection, in the forms name, name[i] and
 * name[i].prop. SplitPath parses the path with a regex into a name, an index (-1 when absent) and
 * an optional nested name. GetPropertyValue reads the top property, indexes it through its Item
 * indexer when an index is given, then optionally reads one nested property. Any failure,
 * including a cast to the wrong type, yields default(TValue).
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using ZallaTo.OfsOutlookAddin.Domain.Extensions;

namespace ZallaTo.OfsOutlookAddin.Domain.Utils
{
    public static class ReflectionUtils
    {
        private static readonly string s_namePattern = @"[\w]+";
        private static readonly string s_indPattern = @"\[[\d]+\]";
        /// <summary>
        /// Accepts paths such as "files", "files[2]" or "files[2].name"; deeper chains like "a.b.c"
        /// do not match.
        /// </summary>
        private static readonly string s_pattern = @"^(" + s_namePattern + @")((" + s_indPattern + @")|((" + s_indPattern + @").(" + s_namePattern + @")))?$";

        /// <summary>
        /// Example: "files[0].name" reads the property named files (or its CapitalizeFirstLetter
        /// form), takes element 0, then that element's name property, and casts it to TValue.
        /// </summary>
        public static TValue GetPropertyValue<TValue>(object t, string path)
        {
            (string varName, int ind, string propName) = SplitPath(path);

            try
            {
                var obj = GetNonNestedPropertyValue(t, varName, ind);
                if (obj == null)
                {
                    return default(TValue);
                }
                if (!string.IsNullOrEmpty(propName))
                {
                    // The nested lookup never indexes, so only one level below the indexed element
                    // is reachable.
                    var nestedObj = GetNonNestedPropertyValue(obj, propName, -1);
                    if (nestedObj == null)
                    {
                        return default(TValue);
                    }
                    return (TValue)nestedObj;
                }
                else
                {
                    return (TValue)obj;
                }
            }
            catch (Exception)
            {
                return default(TValue);
            }
        }

        private static (string, int, string) SplitPath(string path)
        {
            if (path == null)
            {
                return (null, -1, null);
            }
            // Unmatched groups yield empty strings, so a path that does not match ends with an
            // empty name, which matches no property and gives default to the caller.
            var match = Regex.Match(path, s_pattern);
            var varName = match.Groups.Count >= 1 ? match.Groups[1].Value : "";
            var indA = match.Groups.Count >= 4 ? match.Groups[3].Value : "";
            var indB = match.Groups.Count >= 6 ? match.Groups[5].Value : "";
            var propName = match.Groups.Count >= 7 ? match.Groups[6].Value : "";

            // Group 5 holds the index in the nested form and group 3 the bare index; a matching
            // path fills at most one of them.
            if (!string.IsNullOrEmpty(indB) && !string.IsNullOrEmpty(propName))
            {
                return (varName, int.Parse(indB.Replace("[", "").Replace("]", "")), propName);
            }
            else if (!string.IsNullOrEmpty(indA))
            {
                return (varName, int.Parse(indA.Replace("[", "").Replace("]", "")), null);
            }
            else
            {
                return (varName, -1, null);
            }
        }

        private static object GetNonNestedPropertyValue(object t, string path, int index)
        {
            PropertyInfo[] properties = t.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (var prop in properties)
            {
                if((prop.Name == path) || (prop.Name == path?.CapitalizeFirstLetter()))
                {
                    var val = prop.GetValue(t);
                    if(index>=0)
                    {
                        // Indexing goes through the Item indexer that lists expose; a value
                        // without one gives null, while a null value or an out-of-range index
                        // throws and is caught by GetPropertyValue.
                        return val.GetType()?.GetProperty("Item")?.GetValue(val, new object[] { index});
                    }
                    else
                    {
                        return prop.GetValue(t);
                    }
                }
            }

            return null;
        }
    }
}
