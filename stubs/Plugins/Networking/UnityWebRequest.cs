// Stands in for Unity's UnityEngine.Networking web requests (UnityWebRequest, its async operation, download handlers):
// real HTTP through HttpClient on the thread pool, never blocking the frame loop; hosts go through WebRequestHostMap.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Only GET exists in this stub: there is no method, upload handler, request headers or timeout
    /// property, all of which Unity's UnityWebRequest has.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        // Only local servers are reached, so no proxy from the environment is used.
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false });

        private volatile bool done;
        private volatile string errorText;
        private long received;
        private long expected = -1;
        private CancellationTokenSource cancel;
        private UnityWebRequestAsyncOperation operation;

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public bool isDone => done;
        /// <summary>null while running and on success.</summary>
        public string error => errorText;

        public float downloadProgress
        {
            get
            {
                if (done) return 1f;
                long total = Interlocked.Read(ref expected);
                return total > 0 ? Math.Min(1f, Interlocked.Read(ref received) / (float)total) : 0f;
            }
        }

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent");
            }
            operation = new UnityWebRequestAsyncOperation(this);
            cancel = new CancellationTokenSource();
            CancellationToken token = cancel.Token;
            Interlocked.Increment(ref EngineLoop.requestsInFlight);
            Task.Run(() => RunAsync(token));
            return operation;
        }

        private async Task RunAsync(CancellationToken token)
        {
            string err = null;
            byte[] body = null;
            try
            {
                Uri target = WebRequestHostMap.Resolve(url, out err);
                if (target != null && target.IsFile)
                {
                    body = await File.ReadAllBytesAsync(target.LocalPath, token);
                }
                else if (target != null)
                {
                    using var message = new HttpRequestMessage(HttpMethod.Get, target);
                    using HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token);
                    Interlocked.Exchange(ref expected, response.Content.Headers.ContentLength ?? -1);
                    using Stream stream = await response.Content.ReadAsStreamAsync(token);
                    var buffer = new MemoryStream();
                    var chunk = new byte[81920];
                    int n;
                    while ((n = await stream.ReadAsync(chunk, token)) > 0)
                    {
                        buffer.Write(chunk, 0, n);
                        Interlocked.Add(ref received, n);
                    }
                    body = buffer.ToArray();
                    if (!response.IsSuccessStatusCode)
                    {
                        err = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                err = "Request aborted";
            }
            catch (OperationCanceledException)
            {
                err = "Request timeout";
            }
            catch (HttpRequestException)
            {
                err = "Cannot connect to destination host";
            }
            catch (IOException e)
            {
                err = e is FileNotFoundException || e is DirectoryNotFoundException ? "Cannot connect to destination host" : e.Message;
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            downloadHandler?.ReceiveData(body);
            errorText = err;
            done = true;
            Interlocked.Decrement(ref EngineLoop.requestsInFlight);
        }

        /// <summary>Aborts a request still running and frees it.</summary>
        public void Dispose()
        {
            cancel?.Cancel();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }

        public UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public override bool isDone => webRequest.isDone;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri, bool nonReadable = false)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture(!nonReadable) };
        }
    }

    public class DownloadHandler : IDisposable
    {
        private volatile byte[] bytes;

        internal virtual void ReceiveData(byte[] body)
        {
            bytes = body;
        }

        public byte[] data => bytes;

        /// <summary>The body as UTF-8 text, a byte order mark dropped.</summary>
        public string text
        {
            // Always decodes as UTF-8 in this stub, unlike Unity, which takes the charset from the
            // response's Content-Type header and falls back to UTF-8.
            get
            {
                byte[] b = bytes;
                if (b == null) return null;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        /// <summary>
        /// An empty body in this stub, unlike Unity, where disposing a download handler releases
        /// its native buffer.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D decoded;
        private bool triedDecode;

        /// <summary>readable makes no difference here: nothing is uploaded to a GPU.</summary>
        public DownloadHandlerTexture(bool readable = true)
        {
        }

        /// <summary>Decoded on first use, on the caller's (main) thread; null until the body is in or when it is
        /// no picture.</summary>
        public Texture2D texture
        {
            get
            {
                byte[] body = data;
                if (!triedDecode && body != null)
                {
                    triedDecode = true;
                    var t = new Texture2D(2, 2);
                    if (t.LoadImage(body))
                    {
                        decoded = t;
                    }
                }
                return decoded;
            }
        }
    }
}
