// Stand-in for UnityEngine.Networking: real HTTP through HttpClient, finishing as an AsyncOperation on the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(data);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>
        /// The readable flag is ignored here; in Unity it decides whether the downloaded texture's
        /// pixels stay readable from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture
        {
            get
            {
                // Each read builds a new texture that holds only the PNG's width and height, with
                // no pixels, unlike Unity's handler, which decodes the image.
                var t = new Texture2D(0, 0);
                t.LoadPng(data);
                return t;
            }
        }
    }

    public class UploadHandler { internal byte[] data; }
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation { }

    public sealed class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });
        readonly string url, method;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

        public UnityWebRequest(string url) : this(url, "GET") { }
        UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url) { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string url, string form) => new UnityWebRequest(url, "POST")
        {
            downloadHandler = new DownloadHandlerBuffer(),
            uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(Uri.EscapeDataString(form ?? ""))),
        };

        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public void SetRequestHeader(string name, string value) => headers[name] = value;
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            var ctx = SynchronizationContext.Current;
            Task.Run(async () =>
            {
                try
                {
                    var req = new HttpRequestMessage(new HttpMethod(method), url);
                    if (uploadHandler != null || method == "POST")
                    {
                        req.Content = new ByteArrayContent(uploadHandler?.data ?? new byte[0]);
                        req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    }
                    foreach (var h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                        {
                            req.Content.Headers.Remove(h.Key);
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    var res = await client.SendAsync(req);
                    responseCode = (long)res.StatusCode;
                    var body = await res.Content.ReadAsByteArrayAsync();
                    var rh = new Dictionary<string, string>();
                    foreach (var h in res.Headers.Concat(res.Content.Headers)) rh[h.Key] = h.Value.First();
                    responseHeaders = rh;
                    if (downloadHandler != null) downloadHandler.data = body;
                    if (isHttpError) error = "HTTP/1.1 " + responseCode;
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = e.Message;
                }
                // Completion is posted to the context captured when the request was sent, so
                // isDone turns true on the frame loop as in Unity; with no context it is set
                // directly on the worker thread.
                if (ctx != null) ctx.Post(_ => op.isDone = true, null); else op.isDone = true;
            });
            return op;
        }

        /// <summary>
        /// Dispose does nothing in this stub, while Unity's frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }
}
