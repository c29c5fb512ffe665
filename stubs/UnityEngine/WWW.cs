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
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes).TrimStart((char)0xFEFF); } }

        // The picture's size comes from a PNG header; other data gives Unity's 8x8 "no image" texture.
        public Texture2D texture
        {
            get
            {
                bool png = bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
                Texture2D tex = png ? new Texture2D(BigEndian(16), BigEndian(20)) : new Texture2D(8, 8);
                tex.name = url.Substring(url.LastIndexOf('/') + 1);
                return tex;
            }
        }

        int BigEndian(int at)
        {
            return bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];
        }

        public void Dispose() { }
    }
}
