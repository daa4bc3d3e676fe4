using System.Collections.Generic;

namespace ZallaTo.OfsOutlookAddin.Domain.Models.APIResults
{
    public abstract class APIResult
    {
        private readonly List<ErrorInfo> _errors = new List<ErrorInfo>();

        public bool HasErrors => _errors.Count > 0;

        public void AddError(ErrorInfo error)
        {
            _errors.Add(error);
        }

        public void AddErrors(IEnumerable<ErrorInfo> errors)
        {
            _errors.AddRange(errors);
        }

        public List<ErrorInfo> GetErrors()
        {
            return new List<ErrorInfo>(_errors);
        }
    }

    public class SendResult : APIResult
    {
        public string DownloadPasswordNotificationTo { get; set; }
    }

    public class StatusResult : APIResult
    {
        public bool IsConnectTestSuccess()
        {
            return !HasErrors;
        }
    }
}
