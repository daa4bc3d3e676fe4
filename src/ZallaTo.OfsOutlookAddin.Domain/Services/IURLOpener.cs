using System.Threading.Tasks;

namespace ZallaTo.OfsOutlookAddin.Domain.Services
{
    public interface IURLOpener
    {
        bool Open(string url);
        Task<bool> OpenAsync(string url);
    }
}
