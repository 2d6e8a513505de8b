// Stand-in for the licence server (HTTPServer.Utils.LicenseServerUrl): a plain local server that
// refuses every request.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace Servers.Http
{
    public class LicenseHttpServer : IDisposable
    {
        private HttpListener m_listener;

        public string Url { get; private set; }

        public void Start()
        {
            int port = GameHttpServer.FreePort();
            m_listener = new HttpListener();
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_listener.Start();
            Url = "http://127.0.0.1:" + port + "/";
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListener listener = m_listener;
                if (listener == null)
                {
                    return;
                }
                try
                {
                    HttpListenerContext context = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes("licence refused");
                    context.Response.StatusCode = 403;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.OutputStream.Close();
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        public void Stop()
        {
            HttpListener listener = m_listener;
            m_listener = null;
            if (listener != null)
            {
                listener.Close();
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
