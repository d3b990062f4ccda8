using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Libraries.Tests
{
    /// <summary>Serves fixed bodies by path on 127.0.0.1 until disposed.</summary>
    sealed class LoopbackHttp : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Func<string, byte[]> body;
        public readonly string Prefix;

        public LoopbackHttp(Func<string, byte[]> body)
        {
            this.body = body;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Prefix = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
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
