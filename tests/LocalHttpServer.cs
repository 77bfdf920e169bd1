/*
 * Serves HTTP requests on a free loopback port from a background task until it is disposed. The
 * constructor finds a port by starting a TcpListener on port 0 and reading the port it was given,
 * stops it, and then registers that port as the HttpListener prefix. Serve loops on GetContext;
 * once Dispose closes the listener, GetContext throws and the loop returns.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace GamesGraphicsMedia.Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 for the tests: answers each request with the bytes the
    /// handler gives for its path (404 when the handler gives null).
    /// </summary>
    public sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public string Url { get; }

        public LocalHttpServer(Func<string, byte[]> handler)
        {
            // Port 0 lets the system pick a free port, which is released again before HttpListener
            // claims it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(() => Serve(handler));
        }

        private void Serve(Func<string, byte[]> handler)
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                // A handler exception is swallowed, and finally still closes the response, so one
                // failing request does not end the loop.
                try
                {
                    byte[] body = handler(context.Request.Url.AbsolutePath);
                    context.Response.StatusCode = body == null ? 404 : 200;
                    if (body != null)
                    {
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                }
                catch (Exception) { }
                finally { context.Response.Close(); }
            }
        }

        public void Dispose() => _listener.Close();
    }
}
