using System.Collections.Generic;

namespace ZallaTo.OfsOutlookAddin.Domain.Models.APIRequests
{
    public class SendRequest
    {
        public string AccessToken { get; set; }
        public string Domain { get; set; }
        public string BeginAPIPath { get; set; }
        public string UploadAPIPath { get; set; }
        public string CompleteAPIPath { get; set; }
        public long MaxChunkSizeBytes { get; set; }
        public Proxy Proxy { get; set; }
        public int ClientTimeoutMilliSec { get; set; }
        public string Message { get; set; }
        public string MessageToApprover { get; set; }
        public List<Address> Addresses { get; } = new List<Address>();
        public List<File> Files { get; } = new List<File>();
    }
}
