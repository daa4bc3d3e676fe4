using System.Collections.Generic;
using System.Linq;
using System.Net;
using RestSharp;
using ZallaTo.OfsOutlookAddin.Domain.Models.APIResponseJSON;
using ZallaTo.OfsOutlookAddin.Domain.Models.APIResults;
using ZallaTo.OfsOutlookAddin.Domain.Utils;

namespace ZallaTo.OfsOutlookAddin.Domain.Extensions
{
    public static class RestResponseExtensions
    {
        private const string ErrorPrefix = "APIService.ServiceError";

        /// <summary>
        /// レスポンスを検査し、成功時は JSON を読み取る。エラーの一覧を返す (成功時は空)。
        /// 400 のエラーは、項目名と送信した値 (request から読む) を示す。
        /// </summary>
        public static List<ErrorInfo> HandleResponse<TRequest, TJson>(this RestResponse response, TRequest request, out TJson json)
        {
            // json stays default on every error path. Callers must check the returned list, not
            // json.
            json = default(TJson);
            if (response.StatusCode == 0) // 応答がなかった (接続不可、タイムアウト、キャンセル)
            {
                return new List<ErrorInfo> { ErrorInfo.CreateFromResources(ErrorPrefix, "ConnectionError") };
            }
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                return new List<ErrorInfo> { ErrorInfo.CreateFromResources(ErrorPrefix, "Unauthorized") };
            }
            // Only a 400 whose body parses and holds at least one error gives per-field errors.
            // Any other 400 falls through to HttpStatusError.
            if (response.StatusCode == HttpStatusCode.BadRequest
                && JsonUtils.TryParseJson(response.Content, out ErrorResponseJSON errorBody)
                && errorBody?.Errors?.Length > 0)
            {
                // One ErrorInfo per field error. e.Field names a property of request, and its sent
                // value is read by reflection.
                return errorBody.Errors
                    .Select(e => ErrorInfo.CreateFromResources(ErrorPrefix, "ValidationError",
                        e.Field, ReflectionUtils.GetPropertyValue<object>(request, e.Field), e.Code))
                    .ToList();
            }
            // The check order matters: 0, 401 and 400 are handled before this general status
            // check.
            if (!response.IsSuccessStatusCode)
            {
                return new List<ErrorInfo> { ErrorInfo.CreateFromResources(ErrorPrefix, "HttpStatusError", (int)response.StatusCode) };
            }
            // A success status with an unparsable or null JSON body still counts as OtherError.
            if (!JsonUtils.TryParseJson(response.Content, out json) || json == null)
            {
                return new List<ErrorInfo> { ErrorInfo.CreateFromResources(ErrorPrefix, "OtherError") };
            }
            // An empty list means success, and json then holds the parsed body.
            return new List<ErrorInfo>();
        }
    }
}
