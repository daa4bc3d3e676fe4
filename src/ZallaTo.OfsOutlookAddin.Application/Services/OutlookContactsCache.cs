/*
 * Keeps one contact list per folder ID, fetched once from IOutlookService, and returns that same
 * list on later calls for the same ID. Entries are never removed or refreshed, so changes made in
 * Outlook after the first fetch are not seen through this cache.
 */
using ZallaTo.OfsOutlookAddin.Application.Services.OutlookItems;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZallaTo.OfsOutlookAddin.Application.Services
{
    public class OutlookContactsCache
    {
        private readonly IOutlookService _outlookService;
        private readonly Dictionary<string, List<OutlookContactItem>> _cache;
        public OutlookContactsCache(IOutlookService outlookService)
        {
            _outlookService = outlookService;
            _cache = new Dictionary<string, List<OutlookContactItem>>();
        }

        public async Task<List<OutlookContactItem>> GetContactItemListAsync(string folderID)
        {
            //パフォーマンス対策、フォルダ単位でキャッシュする
            if (_cache.ContainsKey(folderID))
            {
                return _cache[folderID];
            }

            // Only a fetch that completes is stored; if it throws, nothing is cached and the next
            // call for that folder tries again.
            _cache[folderID] = await _outlookService.GetContactItemListAsync(folderID);
            return _cache[folderID];
        }
    }
}
