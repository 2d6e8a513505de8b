// Stand-in for the Unity engine.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Real HTTP through System.Net.Http (file:// addresses read the file); the request runs in the background while frames go on.
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient sm_client = new HttpClient();

        private readonly string m_url;
        private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        private byte[] m_bytes = new byte[0];
        private string m_error;
        private volatile bool m_done;

        public WWW(string url) : this(url, (HttpContent)null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form == null ? null : form.ToContent())
        {
        }

        private WWW(string url, HttpContent content)
        {
            m_url = url;
            Task.Run(() => Send(content));
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            // The version is ignored and nothing is cached, unlike Unity, which keeps a versioned
            // copy and reuses it.
            return new WWW(url);
        }

        private async Task Send(HttpContent content)
        {
            try
            {
                if (m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    m_bytes = File.ReadAllBytes(new Uri(m_url).LocalPath);
                    return;
                }
                HttpRequestMessage request = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, m_url);
                request.Content = content;
                using (HttpResponseMessage response = await sm_client.SendAsync(request, m_cancel.Token).ConfigureAwait(false))
                {
                    m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_error = e.GetBaseException().Message;
            }
            finally
            {
                m_done = true;
            }
        }

        public string url
        {
            get { return m_url; }
        }

        public bool isDone
        {
            get { return m_done; }
        }

        public float progress
        {
            // Only 0 or 1, whereas Unity's WWW reports fractional progress while downloading.
            get { return m_done ? 1f : 0f; }
        }

        public string error
        {
            get { return m_done ? m_error : null; }
        }

        public byte[] bytes
        {
            get { return m_done ? m_bytes : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        // No image decoding: a blank texture.
        public Texture2D texture
        {
            get { return new Texture2D(2, 2); }
        }

        // Bundles are not read: an empty one.
        public AssetBundle assetBundle
        {
            get { return m_done && m_error == null ? new AssetBundle() : null; }
        }

        public void Dispose()
        {
            if (!m_done)
            {
                m_cancel.Cancel();
            }
        }
    }
}
