/*
 * Wraps OfsApiServer with the paths the add-in is configured with and two contracts, and makes
 * HS256 JWT tokens for it carrying contractId and exp. TestAPIService overrides APIService's
 * client options so that every HTTP request passes through RedirectHandler. The handler records
 * the host asked for and sends the request to the local server's port instead, keeping the path
 * and query.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using JWT.Algorithms;
using JWT.Builder;
using OfsApiStub;
using RestSharp;
using ZallaTo.OfsOutlookAddin.Domain.Publisher;
using ZallaTo.OfsOutlookAddin.Domain.Services;

namespace ZallaTo.OfsOutlookAddin.Tests
{
    /// <summary>The OFS API stand-in with the paths the add-in is configured with, and tokens for it.</summary>
    public sealed class ApiStandIn : IDisposable
    {
        public const string Secret = "test-secret";
        public const string Domain = "ofs.example.com";
        public const string BeginPath = "/api/v1/send-file-requests/begin";
        public const string UploadPath = "/api/v1/send-file-requests/upload";
        public const string CompletePath = "/api/v1/send-file-requests/complete";
        public const string StatusPath = "/api/v1/send-file-requests/status";

        public OfsApiServer Server { get; } = new OfsApiServer(Secret, BeginPath, UploadPath, CompletePath, StatusPath);

        public ApiStandIn()
        {
            // The second argument is what the tests later read back as the download-password
            // notification target for that contract.
            Server.AddContract("c001", "Recipients");
            Server.AddContract("c002", "Sender");
        }

        /// <summary>
        /// exp is written as Unix seconds; passing another secret yields a token the server
        /// rejects.
        /// </summary>
        public static string Token(string contractId, DateTimeOffset exp, string secret = Secret)
        {
            return new JwtBuilder().WithAlgorithm(new HMACSHA256Algorithm()).WithSecret(secret)
                .AddClaim("contractId", contractId).AddClaim("exp", exp.ToUnixTimeSeconds()).Encode();
        }

        public void Dispose() => Server.Dispose();
    }

    /// <summary>APIService reaching the stand-in through its own seam, recording the hosts it asked for.</summary>
    public class TestAPIService : APIService
    {
        private readonly int _port;
        public ConcurrentQueue<string> RequestedHosts { get; } = new ConcurrentQueue<string>();

        public TestAPIService(ApiStandIn standIn) { _port = standIn.Server.Port; }

        public override RestClientOptions CreateRestClientOptions()
        {
            // Wraps whatever handler RestSharp builds, so redirection happens beneath APIService's
            // own request code.
            return new RestClientOptions { ConfigureMessageHandler = inner => new RedirectHandler(this) { InnerHandler = inner } };
        }

        /// <summary>
        /// A very short progress interval; the delay in RedirectHandler gives this timer time to
        /// fire after each chunk.
        /// </summary>
        public override TimeIntervalPublisher CreateProgressBarTimeIntervalPublisher() => new TimeIntervalPublisher(0.01);

        private class RedirectHandler : DelegatingHandler
        {
            private readonly TestAPIService _service;
            public RedirectHandler(TestAPIService service) { _service = service; }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                _service.RequestedHosts.Enqueue(request.RequestUri.Host);
                request.RequestUri = new Uri($"http://localhost:{_service._port}{request.RequestUri.PathAndQuery}");
                var response = await base.SendAsync(request, cancellationToken);
                await Task.Delay(100); // lets the 10 ms progress timer see each chunk's end
                return response;
            }
        }
    }
}
