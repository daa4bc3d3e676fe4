/*
 * Carries the per-user settings that the user configuration repository reads and writes, including
 * proxy details, the API access token and the debug overrides consumed by
 * ApplicationConfiguration.
 */
namespace ZallaTo.OfsOutlookAddin.Infrastructure.Models
{
    public class UserConfiguration
    {
        public bool IsUpgraded { get; set; }
        public bool TermsChecked { get; set; }
        
        public string APIAccessToken { get; set; }

        public bool ProxyEnabled { get; set; }
        public string ProxyURL { get; set; }

        public string ProxyPort { get; set; }
        /// <summary>
        /// Yields -1 when ProxyPort is null, empty or not an integer; for example "8080" gives 8080
        /// and "80a" gives -1.
        /// </summary>
        public int ProxyPortAsInt()
        {
            if (!int.TryParse(ProxyPort, out var ret))
                return -1;
            return ret;
        }
        public string ProxyAuthUser { get; set; }
        public string ProxyAuthPassword { get; set; }

        // for Debug
        public string DebugAPIDomain { get; set; }
        public long DebugMaxChunkSizeBytes { get; set; }
    }
}
