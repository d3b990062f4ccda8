/*
 * Serves HTTP on a free loopback port. The constructor picks the port, starts the listener and a
 * background thread. For each request, the thread asks the body function for the bytes at the
 * path, answering 200 with them or 404 for null, until Dispose closes the listener.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Common
{
    /// <summary>Serves bodies by path on 127.0.0.1 until disposed (404 for null).</summary>
    sealed class LoopbackHttp : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Func<string, byte[]> body;
        public readonly string Prefix;

        public LoopbackHttp(Func<string, byte[]> body)
        {
            this.body = body;
            Prefix = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(Prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>A loopback port nothing listens on once this returns.</summary>
        public static int FreePort()
        {
            // Port 0 lets the system pick an unused port; stopping the probe frees it for the
            // listener to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                // Closing the listener makes GetContext throw, which ends this thread.
                try { ctx = listener.GetContext(); } catch { return; }
                byte[] data = body(ctx.Request.Url.AbsolutePath);
                ctx.Response.StatusCode = data == null ? 404 : 200;
                if (data != null) ctx.Response.OutputStream.Write(data, 0, data.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose() { listener.Close(); }
    }
}
