// Stand-in for UnityEngine.Networking's UnityWebRequest: real HTTP through HttpClient, every request
// sent to the server stand-in at GAME_SERVER_URL (default http://127.0.0.1:5080) with its own path and
// query, so no request leaves this machine. No answer means a network error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly MultipartFormDataContent content = new MultipartFormDataContent();
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { content.Add(new ByteArrayContent(contents), fieldName, fileName); }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] body;
        public byte[] data { get { return body; } }
        public void Dispose() { }
    }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        internal byte[] payload;
        public byte[] data { get { return payload; } }
        public string contentType;
        public void Dispose() { }
    }
    public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { payload = data; } }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        private Dictionary<string, string> responseHeaders;
        private HttpContent formContent;
        private UnityWebRequestAsyncOperation operation;
        private System.Threading.CancellationTokenSource cancel;

        public string url;
        public string method;
        public int timeout;
        public DownloadHandler downloadHandler;
        public UploadHandler uploadHandler;
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public bool isDone { get; private set; }
        /// <summary>
        /// Progress jumps from 0 to 1 when the request finishes. Unity reports fractional progress
        /// while data is moving.
        /// </summary>
        public float downloadProgress { get { return isDone ? 1f : 0f; } }
        public float uploadProgress { get { return isDone ? 1f : 0f; } }

        public UnityWebRequest() : this(null, "GET") { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string url) { return new UnityWebRequest(url, "GET", new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Post(string url, WWWForm form) { return new UnityWebRequest(url, "POST", new DownloadHandlerBuffer(), null) { formContent = form.content }; }

        public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }
        public Dictionary<string, string> GetResponseHeaders() { return responseHeaders; }

        /// <summary>The address the request really goes to: the server stand-in, with the request's path and query.</summary>
        public static string Redirect(string url)
        {
            string server = (Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:5080").TrimEnd('/');
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile) return url;
            return server + uri.PathAndQuery;
        }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second send gives back the first operation. Unity throws InvalidOperationException
            // when a request is sent again.
            if (operation != null) return operation;
            operation = new UnityWebRequestAsyncOperation();
            cancel = new System.Threading.CancellationTokenSource();
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method ?? "GET"), Redirect(url));
            if (formContent != null) message.Content = formContent;
            else if (uploadHandler != null && uploadHandler.data != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                if (uploadHandler.contentType != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            foreach (KeyValuePair<string, string> h in requestHeaders)
                if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                {
                    message.Content.Headers.Remove(h.Key);
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(message, cancel.Token))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync();
                        Dictionary<string, string> headers = new Dictionary<string, string>();
                        foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(",", h.Value);
                        responseHeaders = headers;
                        responseCode = (long)response.StatusCode;
                        if (downloadHandler != null) downloadHandler.body = body;
                    }
                }
                catch (Exception)
                {
                    isNetworkError = true;
                }
                isDone = true;
                operation.Finish();
            });
            return operation;
        }

        public void Abort() { if (cancel != null && !isDone) cancel.Cancel(); }
        /// <summary>
        /// Only the cancellation source is released, and a request in flight carries on. Unity's
        /// Dispose aborts a request that is still running.
        /// </summary>
        public void Dispose() { cancel?.Dispose(); }
    }
}

namespace UnityEngine
{
    /// <summary>The old download class: a local path or file:// URL is read from disk, any other URL through UnityWebRequest.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Networking.UnityWebRequest request;
        private byte[] content;

        public WWW(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && !uri.IsFile)
            {
                request = Networking.UnityWebRequest.Get(url);
                request.SendWebRequest();
                return;
            }
            string path = uri != null && uri.IsFile ? uri.LocalPath : url;
            if (File.Exists(path)) content = File.ReadAllBytes(path);
        }

        public bool isDone { get { return request == null || request.isDone; } }
        public override bool keepWaiting { get { return !isDone; } }
        public byte[] bytes { get { return request != null ? request.downloadHandler.data : content ?? new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes ?? new byte[0]); } }
        public void Dispose() { request?.Dispose(); }
    }
}
