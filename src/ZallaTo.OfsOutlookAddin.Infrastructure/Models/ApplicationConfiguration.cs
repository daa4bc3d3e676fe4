/*
 * Holds the application-wide settings and decides which API domain and chunk size take effect.
 * Per-user debug values override the configured ones only while IsDebugMode is true.
 */
namespace ZallaTo.OfsOutlookAddin.Infrastructure.Models
{
    public class ApplicationConfiguration
    {
        public string Env { get; set; }
        public string EnvDisp { get; set; }
        public bool IsDebugMode { get; set; }
        public int MaxSendAddressListSize { get; set; }
        public int MaxSendFilesListSize { get; set; }
        public long MaxTotalFileBytes { get; set; }
        public long MaxChunkSizeBytes { get; set; }
        public string APIDomainDefault { get; set; }
        public string APIDomainDev { get; set; }
        public string APIDomainStg { get; set; }
        public string APIDomainProd { get; set; }
        public string ServiceManualURLDefault { get; set; }
        public string PrivacyPolicyURLDefault { get; set; }
        public string ServiceTermsURLDefault { get; set; }

        public string APIBeginPath { get; set; }
        public string APIUploadPath { get; set; }
        public string APICompletePath { get; set; }
        public string APIStatusPath { get; set; }

        /// <summary>
        /// Falls back to APIDomainDefault unless debug mode is on and the user's DebugAPIDomain is
        /// non-empty. uc is only read in debug mode, and the Dev, Stg and Prod domains play no part
        /// here.
        /// </summary>
        public string GetAPIDomain(UserConfiguration uc)
        {
            if (!IsDebugMode)
                return APIDomainDefault;
            if (string.IsNullOrEmpty(uc.DebugAPIDomain))
                return this.APIDomainDefault;
            return uc.DebugAPIDomain;
        }
        /// <summary>
        /// A debug value must be positive to win: with 0 or -1 the configured MaxChunkSizeBytes is
        /// returned, while with 524288 that debug value is returned.
        /// </summary>
        public long GetMaxChunkSizeBytes(UserConfiguration uc)
        {
            if (!IsDebugMode)
                return MaxChunkSizeBytes;
            if (uc.DebugMaxChunkSizeBytes <= 0)
                return MaxChunkSizeBytes;
            return uc.DebugMaxChunkSizeBytes;
        }
    }
}
