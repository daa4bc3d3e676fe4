namespace ZallaTo.OfsOutlookAddin.Domain.Models.APIRequests
{
    public class Proxy
    {
        public string URL { get; set; }
        public int Port { get; set; }
        public string AuthUserName { get; set; }
        public string AuthUserPassword { get; set; }
    }
}
