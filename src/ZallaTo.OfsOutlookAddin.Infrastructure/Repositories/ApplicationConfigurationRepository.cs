/*
 * Builds a new ApplicationConfiguration from the appSettings section through ConfigurationManager
 * on each call. String settings are copied as they stand, so an absent key leaves its property
 * null. The debug flag and numeric limits are parsed instead, and they throw if the key is missing
 * or malformed. GetAsync runs the same read on a thread-pool task.
 */
using ZallaTo.OfsOutlookAddin.Infrastructure.Models;
using System.Configuration;
using System.Threading.Tasks;

namespace ZallaTo.OfsOutlookAddin.Infrastructure.Repositories
{
    public interface IApplicationConfigurationRepository
    {
        ApplicationConfiguration Get();
        Task<ApplicationConfiguration> GetAsync();
    }

    public class ApplicationConfigurationRepository: IApplicationConfigurationRepository
    {
        /// <summary>
        /// bool.Parse accepts only true or false, ignoring letter case and surrounding white space,
        /// so a value such as 1 throws FormatException. The limits must fit int or long, or parsing
        /// throws OverflowException.
        /// </summary>
        public ApplicationConfiguration Get()
        {
            return new ApplicationConfiguration
            {
                Env = ConfigurationManager.AppSettings["Env"],
                EnvDisp = ConfigurationManager.AppSettings["EnvDisp"],
                IsDebugMode = bool.Parse(ConfigurationManager.AppSettings["IsDebugMode"]),
                MaxSendAddressListSize = int.Parse(ConfigurationManager.AppSettings["MaxSendAddressListSize"]),
                MaxSendFilesListSize = int.Parse(ConfigurationManager.AppSettings["MaxSendFilesListSize"]),
                MaxTotalFileBytes = long.Parse(ConfigurationManager.AppSettings["MaxTotalFileBytes"]),
                MaxChunkSizeBytes = long.Parse(ConfigurationManager.AppSettings["MaxChunkSizeBytes"]),
                APIDomainDefault = ConfigurationManager.AppSettings["APIDomainDefault"],
                APIDomainDev = ConfigurationManager.AppSettings["APIDomainDev"],
                APIDomainStg = ConfigurationManager.AppSettings["APIDomainStg"],
                APIDomainProd = ConfigurationManager.AppSettings["APIDomainProd"],
                ServiceManualURLDefault = ConfigurationManager.AppSettings["ServiceManualURLDefault"],
                PrivacyPolicyURLDefault = ConfigurationManager.AppSettings["PrivacyPolicyURLDefault"],
                ServiceTermsURLDefault = ConfigurationManager.AppSettings["ServiceTermsURLDefault"],
                APIBeginPath = ConfigurationManager.AppSettings["APIBeginPath"],
                APIUploadPath = ConfigurationManager.AppSettings["APIUploadPath"],
                APICompletePath = ConfigurationManager.AppSettings["APICompletePath"],
                APIStatusPath = ConfigurationManager.AppSettings["APIStatusPath"],
            };
        }
        /// <summary>
        /// Offloads the synchronous Get to the thread pool, so a parse failure reaches the caller
        /// as a faulted task when awaited rather than as a direct throw.
        /// </summary>
        public Task<ApplicationConfiguration> GetAsync()
        {
            return Task<ApplicationConfiguration>.Run(() => { return Get(); });
        }
    }
}
