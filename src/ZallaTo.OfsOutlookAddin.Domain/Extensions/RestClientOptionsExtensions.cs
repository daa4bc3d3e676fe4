using System;
using System.Net;
using RestSharp;
using ZallaTo.OfsOutlookAddin.Domain.Models.APIRequests;

namespace ZallaTo.OfsOutlookAddin.Domain.Extensions
{
    public static class RestClientOptionsExtensions
    {
        /// <summary>
        /// プロキシ (null のときは設定しない) とタイムアウト (0 のときは RestSharp の既定値) を設定する
        /// </summary>
        public static RestClientOptions With(this RestClientOptions options, Proxy proxy, int timeoutMilliSec)
        {
            if (proxy != null)
            {
                // The address is URL + ":" + Port, so URL must not already contain a port.
                var webProxy = new WebProxy($"{proxy.URL}:{proxy.Port}");
                // Credentials are only set when a user name is given. An empty password is passed
                // as it is.
                if (!string.IsNullOrEmpty(proxy.AuthUserName))
                {
                    webProxy.Credentials = new NetworkCredential(proxy.AuthUserName, proxy.AuthUserPassword);
                }
                options.Proxy = webProxy;
            }
            // Zero or a negative value leaves the RestSharp default in place.
            if (timeoutMilliSec > 0)
            {
                options.Timeout = TimeSpan.FromMilliseconds(timeoutMilliSec);
            }
            return options;
        }
    }
}
