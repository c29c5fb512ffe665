// Stand-in for UnityEngine.WWW: reads file:// URLs and local paths, and really tries http(s):// with a short timeout.
// The request completes when it is made; a coroutine yielding it resumes on the next frame.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };

        public WWW(string url)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    using (HttpResponseMessage response = http.GetAsync(url).GetAwaiter().GetResult())
                    {
                        bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        if (!response.IsSuccessStatusCode)
                            error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                else
                {
                    string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                    bytes = File.ReadAllBytes(path);
                }
            }
            catch (Exception e)
            {
                error = e is System.Threading.Tasks.TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
            }
            if (bytes == null)
                bytes = new byte[0];
        }

        public string url { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes).TrimStart((char)0xFEFF); } }

        public void Dispose() { }
    }
}
