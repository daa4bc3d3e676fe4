/*
 * Sends files to a remote service in three phases over one RestClient. A begin call registers
 * recipients, file metadata and messages and returns a send request id. Then each chunk goes up as
 * its own multipart upload. A complete call then returns the download password notification
 * target. The contract id read from the access token is the subdomain of every call, and errors
 * from any phase are gathered in the result and end the send early. While chunks upload, a timer
 * sums per-chunk progress and reports it through the caller's callback. StatusAsync queries an
 * existing send request by id.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using RestSharp;
using System.Text.Json.Serialization;
using Resources = ZallaTo.OfsOutlookAddin.Domain.Properties.Resources;
using ZallaTo.OfsOutlookAddin.Infrastructure.Models;
using ErrorInfo = ZallaTo.OfsOutlookAddin.Domain.Models.APIResults.ErrorInfo;
using STATE = ZallaTo.OfsOutlookAddin.Domain.Models.Constants.SEND_FILE_REQUEST_STATE;
using System.IO;
using ZallaTo.OfsOutlookAddin.Domain.IO;
using ZallaTo.OfsOutlookAddin.Domain.Utils;
using ZallaTo.OfsOutlookAddin.Domain.Extensions;

using ZallaTo.OfsOutlookAddin.Domain.Models.APIRequests;
using ZallaTo.OfsOutlookAddin.Domain.Models.APIResults;
using ZallaTo.OfsOutlookAddin.Domain.Models.APIResponseJSON;
using ZallaTo.OfsOutlookAddin.Domain.Publisher;
using RestMethod = RestSharp.Method;

namespace ZallaTo.OfsOutlookAddin.Domain.Services
{
    public class APIService : IAPIService
    {
        /// <summary>
        /// ServicePointManager is process-wide, so constructing this service sets TLS 1.2 and 1.3
        /// for every HTTP connection in the process, not only its own.
        /// </summary>
        public APIService()
        {
            ServicePointManager.SecurityProtocol =
                SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
        }

        /// <summary>
        /// Returns at the first failing phase with its errors; DownloadPasswordNotificationTo is
        /// filled only when begin, all uploads and complete succeed. chunkUploadingCallback gets
        /// cumulative uploaded bytes across all files and is invoked from timer ticks, not from the
        /// caller's flow.
        /// </summary>
        public async Task<SendResult> SendAsync(SendRequest request, Action<long> chunkUploadingCallback)
        {
            var result = new SendResult();

            // Only the contract id is needed here; the expiry output is discarded and the
            // signature is not verified by JwtUtils.
            if (!JwtUtils.TryGetFromToken(request.AccessToken, out string contractId, out long _))
            {
                result.AddError(ErrorInfo.CreateFromResources(
                    "APIService.ServiceError", "TokenError"));

                return result;
            }


            // All paths are checked before any network call, so one missing file fails the send
            // without a begin request.
            foreach (var file in request.Files)
            {
                if (!System.IO.File.Exists(file.Path)) {
                    result.AddError(ErrorInfo.CreateFromResources(
                        "FileValidationService.Validate", "FileNotExists"));
                    return result;
                }
            }

            long maxChunkSize = request.MaxChunkSizeBytes;

            // ChunkCount must be set on every file before the begin request, which sends it as
            // files[i].chunkCount, so the server expects exactly that many uploads per file.
            request.Files.ForEach(
                file => file.ChunkCount = file.GetChunkCount(maxChunkSize)
            );

            // Flattens every file's chunks into one list in file order; the index passed is the
            // file's position in request.Files, later sent as fileIndex and used to find the path.
            List<Chunk> chunkList = request.Files
                .SelectMany((file, index) => file.CreateChunkList(index, maxChunkSize))
                .ToList();

            var restClientOptions = CreateRestClientOptions()
                .With(request.Proxy, request.ClientTimeoutMilliSec);

            // One client, with proxy and timeout applied, serves the begin, upload and complete
            // calls and is disposed after the complete call.
            using (var restClient = new RestClient(restClientOptions))
            {
                //ファイル送信要求の開始
                var beginRequest = new RestRequest(
                    "https://" + contractId + "." + request.Domain + request.BeginAPIPath, RestMethod.Get);
                beginRequest.AddHeader("Content-Type", ContentType.FormUrlEncoded);
                beginRequest.AddHeader("Authorization", "Bearer " + request.AccessToken);
                // Indexed field names such as addresses[0].email encode list elements as form
                // fields, numbered in request.Addresses order.
                foreach (var (address, index) in request.Addresses.Select((address, index) => (address, index)))
                {
                    beginRequest.AddParameter($"addresses[{index}].email", address.Email);
                    beginRequest.AddParameter($"addresses[{index}].name", address.Name);
                    beginRequest.AddParameter($"addresses[{index}].emailLang", address.EmailLang);
                }

                foreach (var (file, index) in request.Files.Select((file, index) => (file, index)))
                {
                    beginRequest.AddParameter($"files[{index}].name", file.Name);
                    beginRequest.AddParameter($"files[{index}].size", file.Size);
                    beginRequest.AddParameter($"files[{index}].chunkCount", file.ChunkCount);
                    beginRequest.AddParameter($"files[{index}].notify", file.Notify);

                }

                beginRequest.AddParameter("message", request.Message);
                beginRequest.AddParameter("messageToApprover", request.MessageToApprover);


                // HandleResponse turns transport or body errors into ErrorInfo and outputs the
                // parsed body; the body is read only after HasErrors is false.
                RestResponse beginResponse = await restClient.ExecutePostAsync(beginRequest);
                result.AddErrors(
                    beginResponse.HandleResponse<SendRequest, BeginResponseJSON>(request, out BeginResponseJSON beginResponseBody)
                );

                if (result.HasErrors) { return result; }

                // This id links every chunk upload and the complete call to this send.
                string sendFileRequestId = beginResponseBody.SendFileRequestId;


                //ファイルのアップロード
                using (var progressPublisher = CreateProgressBarTimeIntervalPublisher())
                {
                    // Reports the sum of GetProgressUploadedBytes over all chunks each tick.
                    // Chunks not yet started count whatever value they hold.
                    progressPublisher.Subscribe(() =>
                    {
                        long sentSize = chunkList.Select(e => e.GetProgressUploadedBytes()).Sum();
                        chunkUploadingCallback(sentSize);
                    });

                    // One token shared by every upload; the first failing chunk cancels it so
                    // other uploads still running in the same batch are aborted.
                    var cts = new CancellationTokenSource();
                    var cancelToken = cts.Token;
                    // A batch size of 1 puts one chunk in each inner array, so chunks upload
                    // strictly one after another in list order; a larger size would let
                    // Task.WhenAll run that many at once.
                    var uploadableChunkArray = ArrayUtils.ConvertListToJaggedArray<Chunk>(chunkList, 1);
                    foreach (var uploadableChunkList in uploadableChunkArray)
                    {
                        // Each task catches its own failures and returns a SendResult, so WhenAll
                        // completes and errors are merged afterwards.
                        var results = await Task.WhenAll(uploadableChunkList.Select(async (chunk) =>
                        {
                            var uploadResult = new SendResult();
                            try
                            {
                                var uploadRequest = new RestRequest(
                                    "https://" + contractId + "." + request.Domain + request.UploadAPIPath, RestMethod.Get);

                                // Forces a multipart body so the id, indexes and chunk bytes
                                // travel together in one request.
                                uploadRequest.AlwaysMultipartFormData = true;
                                uploadRequest.AddHeader("Authorization", "Bearer " + request.AccessToken);
                                uploadRequest.AddParameter("sendFileRequestId", sendFileRequestId);
                                uploadRequest.AddParameter("fileIndex", chunk.FileIndex);
                                uploadRequest.AddParameter("chunkNo", chunk.ChunkNo);
                                
                                // The stream exposes only this chunk's byte range, BeginByte to
                                // EndByte, of the source file.
                                using (var fs = new ReadOnlyRangeStream(request.Files[chunk.FileIndex].Path, chunk.BeginByte, chunk.EndByte)) {
                                    // Samples this chunk's stream each tick to update its
                                    // uploaded-byte count; the subscription stays registered until
                                    // the publisher is disposed at the end of the upload phase.
                                    progressPublisher.Subscribe(() =>
                                    {
                                        chunk.SetProgressUploadedBytes(fs);
                                    });

                                    // The factory hands RestSharp this range stream to read while
                                    // sending; the file name sent is empty.
                                    uploadRequest.AddFile("chunk", () => fs, string.Empty); 
                                    RestResponse uploadResponse = await restClient.ExecutePostAsync(uploadRequest, cancelToken);

                                    uploadResult.AddErrors(
                                        uploadResponse.HandleResponse<SendRequest, UploadResponseJSON>(request, out UploadResponseJSON uploadResponseBody)
                                    );

                                    if (uploadResult.HasErrors) {
                                        cts.Cancel();
                                        return uploadResult;
                                    }
                                }

                            }
                            catch
                            {
                                // Any exception while building or sending the chunk is reported as
                                // the generic OtherError, and the shared token is cancelled as on
                                // an error response.
                                cts.Cancel();
                                uploadResult.AddError(ErrorInfo.CreateFromResources(
                                    "APIService.ServiceError", "OtherError"));

                                return uploadResult;
                            }

                            return uploadResult;
                        }));

                        // Errors from every chunk in the batch are merged before the check, so one
                        // batch may add several errors.
                        result.AddErrors(
                            results.SelectMany(re => re.GetErrors()).ToList()
                        );

                        // On failure the complete call is skipped, leaving the send request
                        // unfinished on the server side.
                        if (result.HasErrors) { return result; }
                    }
                }

                // ファイル送信要求の完了
                var completeRequest = new RestRequest(
                    "https://" + contractId + "." + request.Domain + request.CompleteAPIPath, RestMethod.Get);
                completeRequest.AddHeader("Content-Type", ContentType.FormUrlEncoded);
                completeRequest.AddHeader("Authorization", "Bearer " + request.AccessToken);
                completeRequest.AddParameter("sendFileRequestId", sendFileRequestId);

                // Reached only after every batch uploaded without errors.
                RestResponse completeResponse = await restClient.ExecutePostAsync(completeRequest);
                result.AddErrors(
                    completeResponse.HandleResponse<SendRequest, CompleteResponseJSON>(request, out CompleteResponseJSON completeResponseBody)
                );

                if (result.HasErrors) { return result; }
                result.DownloadPasswordNotificationTo = completeResponseBody.DownloadPasswordNotificationTo;
            }

            return result;
        }

        /// <summary>
        /// Uses the same token decoding and host scheme as SendAsync for a single status call; only
        /// errors from HandleResponse are copied into the result.
        /// </summary>
        public async Task<StatusResult> StatusAsync(StatusRequest request)
        {
            var result = new StatusResult();
            if (!JwtUtils.TryGetFromToken(request.AccessToken, out string contractId, out long _))
            {
                result.AddError(ErrorInfo.CreateFromResources(
                    "APIService.ServiceError", "TokenError"));

                return result;
            }


            var restClientOptions = CreateRestClientOptions()
                .With(request.Proxy, request.ClientTimeoutMilliSec);
            using (var restClient = new RestClient(restClientOptions))
            {
                var statusRequest = new RestRequest(
                    "https://" + contractId + "." + request.Domain + request.StatusAPIPath, RestMethod.Get);
                statusRequest.AddHeader("Content-Type", ContentType.FormUrlEncoded);
                statusRequest.AddHeader("Authorization", "Bearer " + request.AccessToken);
                statusRequest.AddParameter("sendFileRequestId", request.SendFileRequestId);
                RestResponse statusResponse = await restClient.ExecutePostAsync(statusRequest);

                result.AddErrors(
                    statusResponse.HandleResponse<StatusRequest, StatusResponseJSON>(request, out StatusResponseJSON statusResponseBody)
                );
            }

            return result;
        }
        /// <summary>
        /// Virtual so a subclass can supply other base options; With then layers proxy and timeout
        /// on them.
        /// </summary>
        public virtual RestClientOptions CreateRestClientOptions()
        {
            return new RestClientOptions();
        }
        /// <summary>
        /// Virtual so a subclass can supply a different publisher, such as another interval.
        /// </summary>
        public virtual TimeIntervalPublisher CreateProgressBarTimeIntervalPublisher()
        {
            // 更新間隔0.2秒
            return new TimeIntervalPublisher(0.2);
        }
    }
}
