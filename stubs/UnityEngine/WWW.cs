// Stand-in for UnityEngine.WWW: a download that a coroutine can wait for (yield return www).
// file:// URLs read the local file (a share path that cannot be reached fails); other URLs go
// through HttpClient. Both run in the background; isDone turns true when they end, with error
// set on failure (then nothing is downloaded). Images are not decoded: texture is a blank
// placeholder named after the URL.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient();

        private readonly string url;
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private byte[] bytes;
        private string failure;
        private volatile bool done;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(Fetch);
        }

        public bool isDone => done;
        public override bool keepWaiting => !done;

        /// <summary>Null unless the download failed (or ended with an HTTP error status).</summary>
        public string error => done ? failure : null;

        public int bytesDownloaded => done && bytes != null ? bytes.Length : 0;

        public string text => done && bytes != null ? new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd() : "";

        public Texture2D texture => done && failure == null && bytes != null && bytes.Length > 0 ? new Texture2D(url, 1, 1) : null;

        public void Dispose() => cancel.Cancel();

        private async Task Fetch()
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    bytes = await File.ReadAllBytesAsync(new Uri(url).LocalPath, cancel.Token);
                }
                else
                {
                    using (HttpResponseMessage response = await client.GetAsync(url, cancel.Token))
                    {
                        bytes = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                        if (!response.IsSuccessStatusCode)
                        {
                            failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                bytes = null;
                failure = e.Message;
            }
            done = true;
        }
    }
}
