/*
 * Opens a URL through Process.Start and returns true unless it throws; OpenAsync runs the same
 * call on the thread pool.
 */
using System.Diagnostics;
using System.Threading.Tasks;

namespace ZallaTo.OfsOutlookAddin.Domain.Services
{
    public class URLOpener : IURLOpener
    {
        public bool Open(string url)
        {
            Process.Start(url);
            return true;
        }

        public Task<bool> OpenAsync(string url)
        {
            return Task.Run(() => { return Open(url); });
        }
    }
}
