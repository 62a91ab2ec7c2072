/*
 * Serves HTTP on a free loopback port for tests. A background thread takes each request, logs it
 * to Requests, then answers with the handler's status and text, or with Bytes when they are set.
 * Dispose closes the listener, which ends that thread's loop.
 */
namespace Torvoza.Kingshop.Api.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// An HttpListener on 127.0.0.1 that answers each request with the status and UTF-8 text
    /// that the handler returns for it, or with Bytes when they are set, and keeps each
    /// request's method, URL and body.
    /// </summary>
    internal sealed class TestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public TestServer(Func<int, (int status, string text)> handler)
        {
            // Port 0 lets the OS pick a free port, and the probe is stopped so HttpListener can
            // bind to that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(() => Serve(handler)) { IsBackground = true }.Start();
        }

        public string Url { get; private set; }

        public List<string> Requests { get; } = new List<string>();

        public byte[] Bytes { get; set; }

        private void Serve(Func<int, (int status, string text)> handler)
        {
            try
            {
                while (true)
                {
                    // After Dispose closes the listener, GetContext throws, and the filtered catch
                    // below swallows only that case, which ends the thread.
                    HttpListenerContext context = listener.GetContext();
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        // The entry is added before the response is written, so a client that has
                        // its reply can already see it.
                        Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + reader.ReadToEnd());
                    }
                    // Count is read after the add, so the handler sees 1 for the first request.
                    var (status, text) = handler(Requests.Count);
                    byte[] body = Bytes ?? Encoding.UTF8.GetBytes(text);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "text/plain; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception) when (!listener.IsListening)
            {
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
