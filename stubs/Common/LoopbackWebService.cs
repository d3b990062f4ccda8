// Shared by the web-service stand-ins in stubs/ (FlickrService, PicasaService, FacebookService): listens on 127.0.0.1 and hands each request to the service.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandIn
{
    /// <summary>
    /// Listens on 127.0.0.1 and answers each request on the thread pool through Serve. Stops on
    /// Dispose or after its lifetime.
    /// </summary>
    public abstract class LoopbackWebService : IDisposable
    {
        private HttpListener listener;
        private Timer lifetimeTimer;

        public string BaseUrl { get; private set; }

        /// <summary>
        /// Listens on 127.0.0.1 (port 0: a free one) and stops by itself after lifetime.
        /// </summary>
        public void Start(int port, TimeSpan lifetime)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            lifetimeTimer = new Timer(delegate { Dispose(); }, null, lifetime, Timeout.InfiniteTimeSpan);
            Thread loop = new Thread(Listen);
            loop.IsBackground = true;
            loop.Start();
        }

        public void Dispose()
        {
            HttpListener l = Interlocked.Exchange(ref listener, null);
            if (l != null) l.Close();
            if (lifetimeTimer != null) lifetimeTimer.Dispose();
        }

        private void Listen()
        {
            HttpListener l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext context;
                try { context = l.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(delegate { Serve(context); });
            }
        }

        protected abstract void Serve(HttpListenerContext context);

        /// <summary>
        /// Writes the reply and closes it; a client that has gone away is ignored.
        /// </summary>
        protected static void Reply(HttpListenerResponse response, int status, string type, byte[] body)
        {
            try
            {
                response.StatusCode = status;
                response.ContentType = type;
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
            catch (Exception) { }
        }
    }
}
