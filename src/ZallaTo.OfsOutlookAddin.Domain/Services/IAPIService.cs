using System;
using System.Threading.Tasks;
using ZallaTo.OfsOutlookAddin.Domain.Models.APIRequests;
using ZallaTo.OfsOutlookAddin.Domain.Models.APIResults;

namespace ZallaTo.OfsOutlookAddin.Domain.Services
{
    public interface IAPIService
    {
        Task<SendResult> SendAsync(SendRequest request, Action<long> chunkUploadingCallback);
        Task<StatusResult> StatusAsync(StatusRequest request);
    }
}
