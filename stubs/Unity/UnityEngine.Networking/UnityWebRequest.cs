// Stand-in for UnityEngine.Networking.UnityWebRequest over real HTTP. The setting
// LESSONS_SERVER_URL (for example http://127.0.0.1:5080) sends every request for the game's fixed
// host, https://lessons.example, to that address instead (the lessons server stand-in).
using System;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(data);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        public string contentType { get; set; }
        internal byte[] body;
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) => body = data;
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        private const string GameHost = "https://lessons.example";
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly HttpRequestMessage _request;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            _request = new HttpRequestMessage(new HttpMethod(method), Route(url));
        }

        public string url { get; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        private static string Route(string url)
        {
            var local = Environment.GetEnvironmentVariable("LESSONS_SERVER_URL");
            return !string.IsNullOrEmpty(local) && url.StartsWith(GameHost) ? local.TrimEnd('/') + url.Substring(GameHost.Length) : url;
        }

        public void SetRequestHeader(string name, string value) => _request.Headers.TryAddWithoutValidation(name, value);

        // The request is made here and the operation is done when it returns; the coroutine that
        // waits on it goes on in the next frame.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (uploadHandler != null)
            {
                _request.Content = new ByteArrayContent(uploadHandler.body);
                if (uploadHandler.contentType != null)
                    _request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }

            // Whatever the status, the body is handed on; a request that gets no answer leaves an
            // empty body, as a failed request does in Unity. result and error tell how it ended.
            try
            {
                using var response = Client.Send(_request);
                var body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (downloadHandler != null) downloadHandler.data = body;
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (result != Result.Success) error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (HttpRequestException e)
            {
                result = Result.ConnectionError;
                error = e.Message;
                Debug.LogError($"{url}: {e.Message}");
            }

            return new UnityWebRequestAsyncOperation();
        }
    }
}
