using STATE = ZallaTo.OfsOutlookAddin.Domain.Models.Constants.SEND_FILE_REQUEST_STATE;

namespace ZallaTo.OfsOutlookAddin.Domain.Models.APIResponseJSON
{
    public class BeginResponseJSON
    {
        public string SendFileRequestId { get; set; }
    }

    public class UploadResponseJSON
    {
    }

    public class CompleteResponseJSON
    {
        public string DownloadPasswordNotificationTo { get; set; }
    }

    public class StatusResponseJSON
    {
        public STATE State { get; set; }
    }

    public class ErrorResponseJSON
    {
        public ErrorJSON[] Errors { get; set; }
    }

    public class ErrorJSON
    {
        public string Field { get; set; }
        public string Code { get; set; }
    }
}
