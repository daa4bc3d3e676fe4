/*
 * Maps user proxy settings into a Proxy request model, returning null when proxying is disabled so
 * no other setting is read.
 */
using UserConfiguration = ZallaTo.OfsOutlookAddin.Infrastructure.Models.UserConfiguration;
using ZallaTo.OfsOutlookAddin.Domain.Models.APIRequests;

namespace ZallaTo.OfsOutlookAddin.Domain.Utils
{
    public static class UserConfigurationUtils
    {
        public static Proxy GetProxy(this UserConfiguration uc)
        {
            if(!uc.ProxyEnabled)
            {
                return null;
            }
            return new Proxy
            {
                URL = uc.ProxyURL,
                Port =  uc.ProxyPortAsInt(),
                AuthUserName = uc.ProxyAuthUser,
                AuthUserPassword = uc.ProxyAuthPassword
            };
        }
    }
}
