// Stand-in for the OFS file-transfer API server, which cannot be had here: a small HTTP server on
// http://localhost:{free port}/ in this process, holding its state in memory. It serves begin, upload,
// complete and status as the add-in's APIService calls them, verifies the access token (HS256 JWT with
// the secret it is given, a contract it knows, exp not past), keeps every chunk, joins the files and
// answers the password-notification target configured for the contract.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using JWT.Algorithms;
using JWT.Builder;

namespace OfsApiStub
{
    public class OfsApiServer : IDisposable
    {
        private static readonly string[] s_emailLangs = { "JA", "EN", "ZH" };
        private static readonly Encoding s_latin1 = Encoding.GetEncoding("ISO-8859-1"); // 1 バイト 1 文字
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _secret;
        private readonly string _beginPath, _uploadPath, _completePath, _statusPath;
        private readonly ConcurrentDictionary<string, string> _contracts = new ConcurrentDictionary<string, string>();

        /// <summary>受け付けたファイル送信要求 (ID ごと)</summary>
        public ConcurrentDictionary<string, SendFileRequest> SendFileRequests { get; } = new ConcurrentDictionary<string, SendFileRequest>();
        public int Port { get; }

        public OfsApiServer(string secret, string beginPath, string uploadPath, string completePath, string statusPath)
        {
            _secret = secret;
            (_beginPath, _uploadPath, _completePath, _statusPath) = (beginPath, uploadPath, completePath, statusPath);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://localhost:{Port}/");
            _listener.Start();
            Task.Run(ListenAsync);
        }

        /// <summary>契約と、その契約のダウンロードパスワード通知先 ("Sender" または "Recipients") を登録する</summary>
        public void AddContract(string contractId, string downloadPasswordNotificationTo)
        {
            _contracts[contractId] = downloadPasswordNotificationTo;
        }

        private async Task ListenAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status;
            object body;
            try
            {
                (status, body) = Route(context.Request);
            }
            catch (Exception e)
            {
                (status, body) = (500, new { message = e.Message });
            }
            var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase }));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private (int, object) Route(HttpListenerRequest request)
        {
            if (request.HttpMethod != "POST") { return (405, new { }); }
            var contractId = Authenticate(request.Headers["Authorization"]);
            if (contractId == null) { return (401, new { }); }

            var path = request.Url.AbsolutePath;
            var form = ReadForm(request, out var chunk);
            if (path == _beginPath) { return Begin(contractId, form); }

            var id = form["sendFileRequestId"];
            SendFileRequests.TryGetValue(id ?? "", out var sendFileRequest);
            if (path == _statusPath)
            {
                var state = sendFileRequest == null || sendFileRequest.ContractId != contractId ? "NotFound" : sendFileRequest.Completed ? "Completed" : "Uploading";
                return (200, new { state });
            }
            if (sendFileRequest == null || sendFileRequest.ContractId != contractId || sendFileRequest.Completed)
            {
                return BadRequest(("sendFileRequestId", "NotFound"));
            }
            if (path == _uploadPath) { return Upload(sendFileRequest, form, chunk); }
            if (path == _completePath) { return Complete(sendFileRequest, contractId); }
            return (404, new { });
        }

        /// <summary>トークンを検証し、契約 ID を返す (拒否するときは null)</summary>
        private string Authenticate(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Bearer ")) { return null; }
            try
            {
                var payload = new JwtBuilder()
                    .WithAlgorithm(new HMACSHA256Algorithm())
                    .WithSecret(_secret)
                    .MustVerifySignature()
                    .Decode<Dictionary<string, object>>(authorization.Substring("Bearer ".Length));
                var contractId = payload["contractId"]?.ToString();
                var exp = Convert.ToInt64(payload["exp"].ToString());
                if (contractId == null || !_contracts.ContainsKey(contractId) || exp <= DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                {
                    return null;
                }
                return contractId;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private (int, object) Begin(string contractId, NameValueCollection form)
        {
            var errors = new List<(string, string)>();
            var request = new SendFileRequest { ContractId = contractId, Message = form["message"], MessageToApprover = form["messageToApprover"] };
            for (var i = 0; form[$"addresses[{i}].email"] != null; i++)
            {
                var address = new SentAddress { Email = form[$"addresses[{i}].email"], Name = form[$"addresses[{i}].name"], EmailLang = form[$"addresses[{i}].emailLang"] };
                if (!Regex.IsMatch(address.Email, @"^[^@\s]+@[^@\s]+$")) { errors.Add(($"addresses[{i}].email", "Invalid")); }
                if (string.IsNullOrEmpty(address.Name)) { errors.Add(($"addresses[{i}].name", "Required")); }
                if (!s_emailLangs.Contains(address.EmailLang)) { errors.Add(($"addresses[{i}].emailLang", "Invalid")); }
                request.Addresses.Add(address);
            }
            for (var i = 0; form[$"files[{i}].name"] != null; i++)
            {
                long.TryParse(form[$"files[{i}].size"], out var size);
                int.TryParse(form[$"files[{i}].chunkCount"], out var chunkCount);
                bool.TryParse(form[$"files[{i}].notify"], out var notify);
                if (form[$"files[{i}].name"] == "") { errors.Add(($"files[{i}].name", "Required")); }
                if (size <= 0) { errors.Add(($"files[{i}].size", "Invalid")); }
                if (chunkCount <= 0) { errors.Add(($"files[{i}].chunkCount", "Invalid")); }
                request.Files.Add(new SentFile { Name = form[$"files[{i}].name"], Size = size, ChunkCount = chunkCount, Notify = notify });
            }
            if (request.Addresses.Count == 0) { errors.Add(("addresses", "Required")); }
            if (request.Files.Count == 0) { errors.Add(("files", "Required")); }
            if (errors.Count > 0) { return BadRequest(errors.ToArray()); }

            var id = Guid.NewGuid().ToString("N");
            SendFileRequests[id] = request;
            return (200, new { sendFileRequestId = id });
        }

        private (int, object) Upload(SendFileRequest request, NameValueCollection form, byte[] chunk)
        {
            if (!int.TryParse(form["fileIndex"], out var fileIndex) || fileIndex < 0 || fileIndex >= request.Files.Count)
            {
                return BadRequest(("fileIndex", "Invalid"));
            }
            var file = request.Files[fileIndex];
            if (!int.TryParse(form["chunkNo"], out var chunkNo) || chunkNo < 0 || chunkNo >= file.ChunkCount)
            {
                return BadRequest(("chunkNo", "Invalid"));
            }
            if (chunk == null) { return BadRequest(("chunk", "Required")); }
            file.Chunks[chunkNo] = chunk;
            return (200, new { });
        }

        private (int, object) Complete(SendFileRequest request, string contractId)
        {
            var errors = new List<(string, string)>();
            for (var i = 0; i < request.Files.Count; i++)
            {
                var file = request.Files[i];
                if (Enumerable.Range(0, file.ChunkCount).Any(no => !file.Chunks.ContainsKey(no)))
                {
                    errors.Add(($"files[{i}].chunkCount", "ChunkMissing"));
                }
                else if (file.Chunks.Values.Sum(c => (long)c.Length) != file.Size)
                {
                    errors.Add(($"files[{i}].size", "SizeMismatch"));
                }
            }
            if (errors.Count > 0) { return BadRequest(errors.ToArray()); }
            request.Completed = true;
            return (200, new { downloadPasswordNotificationTo = _contracts[contractId] });
        }

        private static (int, object) BadRequest(params (string field, string code)[] errors)
        {
            return (400, new { errors = errors.Select(e => new { e.field, e.code }).ToArray() });
        }

        /// <summary>application/x-www-form-urlencoded と multipart/form-data の本文を読む (multipart のファイル部分は chunk に)</summary>
        private static NameValueCollection ReadForm(HttpListenerRequest request, out byte[] chunk)
        {
            chunk = null;
            byte[] body;
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            var contentType = request.ContentType ?? "";
            var boundary = Regex.Match(contentType, "boundary=\"?([^\";]+)\"?");
            if (!contentType.StartsWith("multipart/form-data") || !boundary.Success)
            {
                return ParseUrlEncoded(Encoding.UTF8.GetString(body));
            }

            var form = new NameValueCollection();
            var text = s_latin1.GetString(body); // 1 バイト 1 文字で境界を探す
            foreach (var part in text.Split(new[] { "--" + boundary.Groups[1].Value }, StringSplitOptions.None).Skip(1))
            {
                var headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0) { continue; }
                var headers = part.Substring(0, headerEnd);
                var content = part.Substring(headerEnd + 4, Math.Max(0, part.Length - headerEnd - 4 - 2)); // 末尾の CRLF を除く
                var name = Regex.Match(headers, "name=\"?([^\";\r\n]+)\"?").Groups[1].Value;
                if (Regex.IsMatch(headers, "filename", RegexOptions.IgnoreCase))
                {
                    chunk = s_latin1.GetBytes(content);
                }
                else
                {
                    form[name] = Encoding.UTF8.GetString(s_latin1.GetBytes(content));
                }
            }
            return form;
        }

        // System.Web's HttpUtility is not used: under Mono, loading System.Web takes over the configuration system.
        private static NameValueCollection ParseUrlEncoded(string text)
        {
            var form = new NameValueCollection();
            foreach (var pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                form[Decode(parts[0])] = parts.Length > 1 ? Decode(parts[1]) : "";
            }
            return form;
        }

        private static string Decode(string text) => Uri.UnescapeDataString(text.Replace('+', ' '));

        public void Dispose()
        {
            _listener.Close();
        }
    }

    public class SendFileRequest
    {
        public string ContractId { get; set; }
        public List<SentAddress> Addresses { get; } = new List<SentAddress>();
        public List<SentFile> Files { get; } = new List<SentFile>();
        public string Message { get; set; }
        public string MessageToApprover { get; set; }
        public bool Completed { get; set; }
    }

    public class SentAddress
    {
        public string Email { get; set; }
        public string Name { get; set; }
        public string EmailLang { get; set; }
    }

    public class SentFile
    {
        public string Name { get; set; }
        public long Size { get; set; }
        public int ChunkCount { get; set; }
        public bool Notify { get; set; }
        public ConcurrentDictionary<int, byte[]> Chunks { get; } = new ConcurrentDictionary<int, byte[]>();

        /// <summary>チャンクを順に結合したファイルの内容</summary>
        public byte[] Join()
        {
            return Chunks.OrderBy(c => c.Key).SelectMany(c => c.Value).ToArray();
        }
    }
}
