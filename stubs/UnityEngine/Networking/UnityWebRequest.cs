// Stand-in for Unity's UnityWebRequest: a real HTTP GET on a background thread with Mono's web
// client, which honours the http_proxy setting; an offline device (DEVICE_NETWORK=none) ends as a
// network error without a request. A coroutine waits on SendWebRequest's operation.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];

        public byte[] data { get { return bytes; } }

        public string text { get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        volatile float progress;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }
        public float downloadProgress { get { return progress; } }

        /// <summary>
        /// Unity throws if a request is sent a second time. Here each call starts another thread
        /// that fetches again and overwrites the results.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            new Thread(() =>
            {
                Fetch();
                isDone = true;
                op.Complete();
            }) { IsBackground = true }.Start();
            return op;
        }

        void Fetch()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                isNetworkError = true;
                error = "Cannot resolve destination host";
                return;
            }
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                if (timeout > 0) request.Timeout = request.ReadWriteTimeout = timeout * 1000;
                // Mono reads http_proxy once a process; the device's setting is read at each use.
                string proxy = Environment.GetEnvironmentVariable("http_proxy");
                request.Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy);
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex) when (ex.Response is HttpWebResponse)
                {
                    response = (HttpWebResponse)ex.Response;
                }
                using (response)
                {
                    responseCode = (long)response.StatusCode;
                    long length = response.ContentLength;
                    var buffer = new MemoryStream();
                    using (Stream body = response.GetResponseStream())
                    {
                        var chunk = new byte[16384];
                        int n;
                        while ((n = body.Read(chunk, 0, chunk.Length)) > 0)
                        {
                            buffer.Write(chunk, 0, n);
                            if (length > 0) progress = Math.Min(1f, buffer.Length / (float)length);
                        }
                    }
                    downloadHandler.bytes = buffer.ToArray();
                    progress = 1f;
                    if (responseCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + responseCode + " " + response.StatusDescription;
                    }
                }
            }
            catch (Exception ex)
            {
                isNetworkError = true;
                error = ex.Message;
            }
        }

        /// <summary>
        /// Unity's Dispose frees the request and, by default, its handlers, so they can't be read
        /// afterwards. Here it does nothing and the results stay readable.
        /// </summary>
        public void Dispose() { }
    }
}
