/*
 * Runs a small HTTP server on the loopback address for tests. The constructor finds a free port by
 * briefly starting a TcpListener on port 0, starts an HttpListener on that prefix, and serves
 * requests one at a time on a background task. Each request overwrites the recorded verb and URL,
 * query, Authorization header and body. Every request gets the status code and JSON body fixed at
 * construction. The loop ends when Dispose closes the listener.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace DAP.Tests
{
    /// <summary>The DAP web API as a test sees it: a listener on 127.0.0.1 that records the last request and answers each with one status and body.</summary>
    public sealed class LocalListener : IDisposable
    {
        private readonly HttpListener mListener = new HttpListener();

        public LocalListener(int status, string answer)
        {
            // Port 0 lets the operating system pick a free port, which is read back from
            // LocalEndpoint to build the base address.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseAddress = new Uri($"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/");
            probe.Stop();
            mListener.Prefixes.Add(BaseAddress.ToString());
            mListener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    // Closing the listener in Dispose makes this await throw, and the catch then
                    // ends the loop instead of faulting the task.
                    try { context = await mListener.GetContextAsync(); }
                    catch (Exception) { return; }
                    using (var reader = new StreamReader(context.Request.InputStream))
                        Body = reader.ReadToEnd();
                    Request = context.Request.HttpMethod + " " + context.Request.RawUrl;
                    Query = context.Request.QueryString;
                    Authorization = context.Request.Headers["Authorization"];
                    // The answer is encoded as UTF-8 and written before Close, which sends the
                    // response to the client.
                    var bytes = Encoding.UTF8.GetBytes(answer);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public Uri BaseAddress { get; }
        /// <summary>Verb and raw URL of the last request, e.g. "GET /api/v1/plot?x=1".</summary>
        public string Request { get; private set; }
        public NameValueCollection Query { get; private set; }
        public string Authorization { get; private set; }
        public string Body { get; private set; }

        public void Dispose() => mListener.Close();
    }
}
