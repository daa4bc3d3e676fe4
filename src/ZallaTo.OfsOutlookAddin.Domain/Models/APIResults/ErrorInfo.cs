using Resources = ZallaTo.OfsOutlookAddin.Domain.Properties.Resources;

namespace ZallaTo.OfsOutlookAddin.Domain.Models.APIResults
{
    public class ErrorInfo
    {
        public string Message { get; set; }

        /// <summary>
        /// リソース名 "{prefix の '.' を '_' にしたもの}_{key}" のメッセージからエラー情報を作成する
        /// </summary>
        public static ErrorInfo CreateFromResources(string prefix, string key, params object[] args)
        {
            var text = Resources.ResourceManager.GetString(prefix.Replace('.', '_') + "_" + key, Resources.Culture);
            return new ErrorInfo { Message = args.Length == 0 ? text : string.Format(text, args) };
        }
    }
}
