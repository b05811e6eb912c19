// Stand-in for UnityEngine.Networking (not Unity): a real HTTP GET through HttpClient, which a coroutine waits on.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;
        public override bool isDone => task.IsCompleted;
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        public string url { get; }
        public bool isNetworkError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        UnityWebRequest(string url) { this.url = url; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        // Nothing native to release: the HttpClient is shared and each response is disposed once read.
        public void Dispose() { }

        /// <summary>
        /// Each call starts another fetch of the same URL here, whereas Unity throws
        /// InvalidOperationException when a request that was already sent is sent again.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Fetch() };

        async Task Fetch()
        {
            try
            {
                using var response = await client.GetAsync(url).ConfigureAwait(false);
                responseCode = (long)response.StatusCode;
                downloadHandler.text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }
    }
}
