// Stand-in for the Unity engine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Real HTTP through System.Net.Http; the request runs in the background while frames go on.
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient sm_client = new HttpClient();

        private readonly string m_url;
        private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        private readonly Task m_task;
        private byte[] m_bytes = new byte[0];
        private string m_error;
        private Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();
        private volatile bool m_done;

        public WWW(string url) : this(url, (HttpContent)null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form == null ? null : form.ToContent())
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData == null ? null : new ByteArrayContent(postData))
        {
        }

        private WWW(string url, HttpContent content)
        {
            m_url = url;
            m_task = Task.Run(() => Send(content));
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        private async Task Send(HttpContent content)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, m_url);
                request.Content = content;
                using (HttpResponseMessage response = await sm_client.SendAsync(request, m_cancel.Token).ConfigureAwait(false))
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    headers["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
                    {
                        headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    }
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
                    {
                        headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    }
                    m_responseHeaders = headers;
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

        public Dictionary<string, string> responseHeaders
        {
            get { return m_responseHeaders; }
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
