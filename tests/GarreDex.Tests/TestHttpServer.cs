using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace GarreDex.Tests
{
    // An HTTP server on a free port of 127.0.0.1 that answers each request with the status and body
    // its answer function gives.
    sealed class TestHttpServer : IDisposable
    {
        readonly HttpListener m_Listener = new HttpListener();
        readonly Func<HttpListenerRequest, string, (int status, byte[] body)> m_Answer;

        public readonly string Url;

        // The answer gets the request and its body as text.
        public TestHttpServer(Func<HttpListenerRequest, string, (int status, byte[] body)> answer)
        {
            m_Answer = answer;
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
            free.Stop();
            m_Listener.Prefixes.Add(Url);
            m_Listener.Start();
            m_Listener.BeginGetContext(Answer, null);
        }

        // Echoes method and body; any path but "/" is not found.
        public static TestHttpServer Echo() => new TestHttpServer((request, body) =>
            (request.Url.AbsolutePath == "/" ? 200 : 404, Encoding.UTF8.GetBytes(request.HttpMethod + " " + body)));

        void Answer(IAsyncResult ar)
        {
            if (!m_Listener.IsListening)
                return;
            var context = m_Listener.EndGetContext(ar);
            m_Listener.BeginGetContext(Answer, null);
            var (status, reply) = m_Answer(context.Request, new StreamReader(context.Request.InputStream).ReadToEnd());
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        public void Dispose() => m_Listener.Close();
    }
}
