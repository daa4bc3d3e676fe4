using System.Text.Json.Serialization;

namespace ZallaTo.OfsOutlookAddin.Domain.Models.Constants
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum SEND_FILE_REQUEST_STATE
    {
        NotFound,
        Uploading,
        Completed,
    }
}
