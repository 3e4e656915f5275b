// Part of the stand-in of the Unity engine: UnityEngine.Networking. UnityWebRequest sends its
// request over one shared HttpClient on the thread pool; the outcome (result, error,
// downloaded data) is handed to the frame thread, so scripts and coroutines see the request
// finish at the start of a frame, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public abstract class DownloadHandler
    {
        private byte[] received;

        public byte[] data
        {
            get { return received ?? new byte[0]; }
        }

        public string text
        {
            get { return received == null ? "" : Encoding.UTF8.GetString(received); }
        }

        // Takes the downloaded bytes; returns an error text when they cannot be used.
        internal virtual string Receive(byte[] bytes)
        {
            received = bytes;
            return null;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override string Receive(byte[] bytes)
        {
            base.Receive(bytes);
            if (bytes == null || bytes.Length == 0)
                return null;
            var decoded = new Texture2D(2, 2);
            if (!decoded.LoadImage(bytes))
                return "Failed to decode the downloaded picture";
            texture = decoded;
            return null;
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            return ((DownloadHandlerTexture)www.downloadHandler).texture;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(), null);
        }
    }

    /// <summary>
    /// An empty body in this stub, unlike Unity, whose UnityWebRequestAsyncOperation also exposes
    /// the webRequest it was started for.
    /// </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError,
        }

        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly CancellationTokenSource abort = new CancellationTokenSource();
        private UnityWebRequestAsyncOperation operation;
        private volatile float progressValue;
        private bool disposed;

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public int timeout { get; set; }

        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }

        public float downloadProgress
        {
            get { return isDone ? 1f : progressValue; }
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return Post(uri, formData.data, formData.headers["Content-Type"]);
        }

        private static UnityWebRequest Post(string uri, byte[] body, string contentType)
        {
            var upload = new UploadHandlerRaw(body) { contentType = contentType };
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), upload);
        }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; it cannot be sent again.");
            operation = new UnityWebRequestAsyncOperation();
            Task.Run(Send);
            return operation;
        }

        private HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(method ?? "GET"), url);
            byte[] body = uploadHandler != null ? uploadHandler.data : null;
            if (body != null)
            {
                message.Content = new ByteArrayContent(body);
                string contentType = headers.TryGetValue("Content-Type", out string set) ? set : uploadHandler.contentType;
                if (contentType != null)
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    continue;
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return message;
        }

        private async Task Send()
        {
            long code = 0;
            string reason = null;
            byte[] bytes = null;
            string connectionError = null;
            using (var timer = new CancellationTokenSource())
            using (var linked = CancellationTokenSource.CreateLinkedTokenSource(timer.Token, abort.Token))
            {
                if (timeout > 0)
                    timer.CancelAfter(TimeSpan.FromSeconds(timeout));
                try
                {
                    using (HttpRequestMessage message = BuildMessage())
                    using (HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, linked.Token))
                    {
                        code = (long)response.StatusCode;
                        reason = response.ReasonPhrase;
                        long? length = response.Content.Headers.ContentLength;
                        using (Stream stream = await response.Content.ReadAsStreamAsync(linked.Token))
                        using (var buffer = new MemoryStream())
                        {
                            var chunk = new byte[81920];
                            int read;
                            while ((read = await stream.ReadAsync(chunk, 0, chunk.Length, linked.Token)) > 0)
                            {
                                buffer.Write(chunk, 0, read);
                                if (length > 0)
                                    progressValue = Math.Min(1f, (float)buffer.Length / length.Value);
                            }
                            bytes = buffer.ToArray();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    connectionError = abort.IsCancellationRequested ? "Request aborted" : "Request timeout";
                }
                catch (HttpRequestException e)
                {
                    connectionError = "Cannot connect to destination host (" + e.Message + ")";
                }
                catch (Exception e)
                {
                    connectionError = e.Message;
                }
            }
            StandInHost.PostToFrameThread(() => Complete(code, reason, bytes, connectionError));
        }

        // On the frame thread, at the start of a frame.
        private void Complete(long code, string reason, byte[] bytes, string connectionError)
        {
            if (disposed)
                return;
            if (connectionError != null)
            {
                result = Result.ConnectionError;
                error = connectionError;
            }
            else
            {
                string dataError = downloadHandler != null ? downloadHandler.Receive(bytes) : null;
                if (code >= 400)
                {
                    result = Result.ProtocolError;
                    error = "HTTP/1.1 " + code + " " + reason;
                }
                else if (dataError != null)
                {
                    result = Result.DataProcessingError;
                    error = dataError;
                }
                else
                {
                    result = Result.Success;
                }
            }
            isDone = true;
            operation.isDone = true;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            abort.Cancel();
        }
    }
}
