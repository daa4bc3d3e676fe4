/*
 * Holds the ID, type and name of one Outlook address list, as returned by GetAddressBookListAsync.
 */
using Microsoft.Office.Interop.Outlook;

namespace ZallaTo.OfsOutlookAddin.Application.Services.OutlookItems
{
    /// <summary>
    /// アドレス帳
    /// </summary>
    public class OutlookContactsFolder
    {
        public string ID { get; set; }
        public OlAddressListType Type { get; set; }
        public string Name { get; set; }
    }
}
