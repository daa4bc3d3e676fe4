using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZallaTo.OfsOutlookAddin.Domain.Models.APIRequests;
using ZallaTo.OfsOutlookAddin.Domain.Properties;
using File = ZallaTo.OfsOutlookAddin.Domain.Models.APIRequests.File;

namespace ZallaTo.OfsOutlookAddin.Tests
{
    public class APIServiceTests : IDisposable
    {
        private readonly ApiStandIn _standIn = new ApiStandIn();
        /// <summary>
        /// A fresh unique folder per instance, so files from one test never meet another's.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Expiry used for every valid token; the refusal cases build their own past expiry or use
        /// a different secret.
        /// </summary>
        private readonly DateTimeOffset _tomorrow = DateTimeOffset.UtcNow.AddDays(1);

        public APIServiceTests() { Directory.CreateDirectory(_dir); }

        public void Dispose()
        {
            _standIn.Dispose();
            Directory.Delete(_dir, true);
        }

        private string WriteFile(string name, int size)
        {
            var path = Path.Combine(_dir, name);
            // Bytes follow i * 7 truncated to a byte, so the content varies along the file and a
            // chunk joined in the wrong order would not match it.
            System.IO.File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)(i * 7)).ToArray());
            return path;
        }

        // As SendViewModel.SendOpenedEventHandler builds it.
        private SendRequest CreateSendRequest(string token, params string[] paths)
        {
            var request = new SendRequest
            {
                AccessToken = token,
                MaxChunkSizeBytes = 1000,
                BeginAPIPath = ApiStandIn.BeginPath,
                UploadAPIPath = ApiStandIn.UploadPath,
                CompleteAPIPath = ApiStandIn.CompletePath,
                Domain = ApiStandIn.Domain,
                Message = "Hello",
                MessageToApprover = "Please approve",
            };
            request.Addresses.Add(new Address { Email = "taro@example.com", Name = "Taro", EmailLang = "JA" });
            request.Addresses.Add(new Address { Email = "bob@example.org", Name = "Bob", EmailLang = "EN" });
            // A path that does not exist still gets a size of 1. Only the first file is marked to
            // notify.
            request.Files.AddRange(paths.Select((p, i) => new File { Path = p, Size = System.IO.File.Exists(p) ? new FileInfo(p).Length : 1, Notify = i == 0 }));
            return request;
        }

        [Fact]
        public async Task Send_UploadsEveryChunkAndReturnsTheNotificationTarget()
        {
            var big = WriteFile("big.bin", 2500);
            var small = WriteFile("small.txt", 10);
            var service = new TestAPIService(_standIn);
            var progress = new ConcurrentBag<long>();

            // With 1000-byte chunks, the 2500-byte file goes as 1000, 1000 and 500 (3 chunks) and
            // the 10-byte file as 1 chunk. Progress therefore peaks at 2500 + 10 = 2510.
            var result = await service.SendAsync(CreateSendRequest(ApiStandIn.Token("c001", _tomorrow), big, small), progress.Add);

            Assert.False(result.HasErrors, string.Join(",", result.GetErrors().Select(e => e.Message)));
            Assert.Equal("Recipients", result.DownloadPasswordNotificationTo);
            var sent = Assert.Single(_standIn.Server.SendFileRequests.Values);
            Assert.True(sent.Completed);
            Assert.Equal(new[] { "taro@example.com/Taro/JA", "bob@example.org/Bob/EN" }, sent.Addresses.Select(a => $"{a.Email}/{a.Name}/{a.EmailLang}"));
            Assert.Equal(("Hello", "Please approve"), (sent.Message, sent.MessageToApprover));
            Assert.Equal(new[] { "big.bin", "small.txt" }, sent.Files.Select(f => f.Name));
            Assert.Equal(new[] { 3, 1 }, sent.Files.Select(f => f.ChunkCount));
            Assert.Equal(new[] { true, false }, sent.Files.Select(f => f.Notify));
            Assert.Equal(System.IO.File.ReadAllBytes(big), sent.Files[0].Join());
            Assert.Equal(System.IO.File.ReadAllBytes(small), sent.Files[1].Join());
            Assert.Equal(2510, progress.Max());
            // RedirectHandler records the host before rewriting it, so this shows the host was
            // built from the token's contractId.
            Assert.All(service.RequestedHosts, h => Assert.Equal("c001." + ApiStandIn.Domain, h));
        }

        [Fact]
        public async Task Send_ReportsErrorsOfTokenFilesAndFields()
        {
            var file = WriteFile("a.txt", 10);
            var service = new TestAPIService(_standIn);

            // A token that is not a JWT fails before any request is made, so no host is recorded.
            var notJwt = await service.SendAsync(CreateSendRequest("not-a-jwt", file), _ => { });
            Assert.Equal(Resources.APIService_ServiceError_TokenError, Assert.Single(notJwt.GetErrors()).Message);
            Assert.Empty(service.RequestedHosts);

            // A missing file also fails validation before any HTTP request.
            var gone = await service.SendAsync(CreateSendRequest(ApiStandIn.Token("c001", _tomorrow), Path.Combine(_dir, "gone.txt")), _ => { });
            Assert.Equal(Resources.FileValidationService_Validate_FileNotExists, Assert.Single(gone.GetErrors()).Message);
            Assert.Empty(service.RequestedHosts);

            // An expired token is sent and refused by the server as unauthorized.
            var expired = await service.SendAsync(CreateSendRequest(ApiStandIn.Token("c001", DateTimeOffset.UtcNow.AddMinutes(-1)), file), _ => { });
            Assert.Equal(Resources.APIService_ServiceError_Unauthorized, Assert.Single(expired.GetErrors()).Message);

            var wrongLang = CreateSendRequest(ApiStandIn.Token("c001", _tomorrow), file);
            // JA and EN pass; FR is refused by the server, with a message that names the field and
            // its index.
            wrongLang.Addresses[1].EmailLang = "FR";
            var refused = await service.SendAsync(wrongLang, _ => { });
            var message = Assert.Single(refused.GetErrors()).Message;
            Assert.Contains("addresses[1].emailLang", message);
            Assert.Contains("FR", message);
            // None of the four attempts leaves a send-file request on the server.
            Assert.Empty(_standIn.Server.SendFileRequests);
        }

        // As ConfigurationViewModel.ConnectTestConfirmClosingEventHandler builds it.
        private StatusRequest CreateStatusRequest(string token) => new StatusRequest
        {
            Domain = ApiStandIn.Domain,
            StatusAPIPath = ApiStandIn.StatusPath,
            AccessToken = token,
            SendFileRequestId = "#Outlook.AddIn.Test#.SendFileRequestId",
        };

        [Fact]
        public async Task ConnectTest_SucceedsForAGoodTokenOnly()
        {
            var service = new TestAPIService(_standIn);

            Assert.True((await service.StatusAsync(CreateStatusRequest(ApiStandIn.Token("c002", _tomorrow)))).IsConnectTestSuccess());
            Assert.Equal("c002." + ApiStandIn.Domain, Assert.Single(service.RequestedHosts));

            // A token signed with another secret is refused as unauthorized, so the connect test
            // fails.
            var refused = await service.StatusAsync(CreateStatusRequest(ApiStandIn.Token("c002", _tomorrow, "other-secret")));
            Assert.False(refused.IsConnectTestSuccess());
            Assert.Equal(Resources.APIService_ServiceError_Unauthorized, Assert.Single(refused.GetErrors()).Message);
        }

        [Fact]
        public async Task ConnectTest_WithoutAServerGivesAConnectionError()
        {
            // Stopping the server first leaves nothing listening on its port, so the status call
            // cannot connect.
            _standIn.Dispose();
            var result = await new TestAPIService(_standIn).StatusAsync(CreateStatusRequest(ApiStandIn.Token("c002", _tomorrow)));
            Assert.Equal(Resources.APIService_ServiceError_ConnectionError, Assert.Single(result.GetErrors()).Message);
        }
    }
}
