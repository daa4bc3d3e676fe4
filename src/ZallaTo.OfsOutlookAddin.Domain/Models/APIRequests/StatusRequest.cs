namespace ZallaTo.OfsOutlookAddin.Domain.Models.APIRequests
{
    public class StatusRequest
    {
        public string AccessToken { get; set; }
        public string Domain { get; set; }
        public string StatusAPIPath { get; set; }
        public string SendFileRequestId { get; set; }
        public Proxy Proxy { get; set; }
        public int ClientTimeoutMilliSec { get; set; }
    }
}
