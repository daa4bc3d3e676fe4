using System.Collections.Generic;
using System.Threading.Tasks;
using ZallaTo.OfsOutlookAddin.Application.Services.OutlookItems;

namespace ZallaTo.OfsOutlookAddin.Application.Services
{
    public interface IOutlookService
    {
        /// <summary>
        /// Yields an empty list, not an error, when no mail compose window is active.
        /// </summary>
        Task<List<(string name, string mailAddress)>> GetAddressListFromCurrentOutlookContextAsync();
        Task<List<OutlookContactsFolder>> GetAddressBookListAsync();
        Task<List<OutlookContactItem>> GetContactItemListAsync(string folderID);
        /// <summary>
        /// Test data is recognised later only by CompanyName "Test".
        /// </summary>
        Task CreateContactItemTestDataAsync();
        Task DeleteContactItemTestDataAsync();
    }
}
