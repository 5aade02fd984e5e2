// Stand-in for UnityEngine.Networking.UnityWebRequest: a real HTTP GET through HttpClient in the
// background, completed on the first frame after the reply. The setting PROFIX_WEB (for example
// "http://127.0.0.1:8080") points every address at that server instead, keeping path and query.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : System.IDisposable
    {
        public enum Result
        {
            Success,
            ConnectionError,
            ProtocolError
        }

        static readonly HttpClient client = new HttpClient();

        public string url { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public void Dispose() { }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri }; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Task<HttpResponseMessage> reply = client.GetAsync(Redirect(url));
            Task<byte[]> body = reply.ContinueWith(t => t.Result.Content.ReadAsByteArrayAsync()).Unwrap();
            // Polled on the main thread once a frame, so the game sees the reply between frames.
            Action poll = null;
            poll = () =>
            {
                if (!body.IsCompleted)
                {
                    Engine.Later(poll);
                    return;
                }
                if (body.IsFaulted || body.IsCanceled)
                {
                    result = Result.ConnectionError;
                    error = body.Exception?.GetBaseException().Message ?? "Request aborted";
                }
                else
                {
                    downloadHandler.data = body.Result;
                    HttpResponseMessage r = reply.Result;
                    result = r.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                    error = r.IsSuccessStatusCode ? null : "HTTP/1.1 " + (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                op.Complete();
            };
            Engine.Later(poll);
            return op;
        }

        static string Redirect(string address)
        {
            string server = Environment.GetEnvironmentVariable("PROFIX_WEB");
            if (string.IsNullOrEmpty(server)) return address;
            var uri = new Uri(address);
            return server.TrimEnd('/') + uri.PathAndQuery;
        }
    }
}
