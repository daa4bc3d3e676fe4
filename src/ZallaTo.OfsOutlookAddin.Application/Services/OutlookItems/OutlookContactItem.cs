/*
 * Models one address-book entry: either a single contact or a group that holds its members.
 * ContainsInAnyProp decides whether an entry matches a search string, and GetSummary renders a
 * list of members as a heading followed by one line per member.
 */
using System.Collections.Generic;
using System.Linq;
using ZallaTo.OfsOutlookAddin.Domain.Properties;

namespace ZallaTo.OfsOutlookAddin.Application.Services.OutlookItems
{
    public class OutlookContactItem
    {
        public bool IsGroup { get; set; }
        public string EMailAddress { get; set; }
        public List<OutlookContactItem> GroupMembers = new List<OutlookContactItem>();

        public string Name { get; set; }
        public string DispName { get; set; }

        /// <summary>
        /// 検索文字が含まれているかどうかを見る
        /// </summary>
        public bool ContainsInAnyProp(string v, bool isNameOnly)
        {
            // A null or empty search string matches every entry. Matching is a substring test
            // through IndexOf, so it is case-sensitive. Name is always checked, DispName and
            // EMailAddress are checked only when isNameOnly is false, and a null property never
            // matches.
            if (string.IsNullOrEmpty(v))
            {
                return true;
            }

            if (this.Name?.IndexOf(v) >= 0)
            {
                return true;
            }

            if (!isNameOnly)
            {
                if (this.DispName?.IndexOf(v) >= 0)
                {
                    return true;
                }
                if (this.EMailAddress?.IndexOf(v) >= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The heading is the resource text formatted with the member count. Each member then adds
        /// a line of the form ・Name (address), and the lines are joined with CRLF, so two members
        /// give the heading plus two bullet lines.
        /// </summary>
        public static string GetSummary(List<OutlookContactItem> members)
        {
            var prompt = string.Format(Resources.OutlookContactItem_MemberSummary,members.Count);
            return prompt +
                "\r\n" +
                    string.Join("\r\n", members.Select(m

                        => "・" +
                           m.Name +
                           " (" +
                           m.EMailAddress +
                           ")"
                       ));
        }
    }
}
