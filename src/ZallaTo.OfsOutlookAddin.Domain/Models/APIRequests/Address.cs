namespace ZallaTo.OfsOutlookAddin.Domain.Models.APIRequests
{
    public class Address
    {
        public string Email { get; set; }
        public string Name { get; set; }
        public string EmailLang { get; set; }
    }
}
