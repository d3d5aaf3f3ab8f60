// Stand-in for the vendor's licence and statistics server, which cannot be had. It refuses every
// licence request (INVALID_KEY), whatever it is sent, and accepts statistics events, printing each.
// The protocol is the one RegEngine.cs and Analytics.cs (SystemOptimizer) describe.
// Start: mono LicenseServer.exe <port>   (listens on http://127.0.0.1:<port>/)
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServer
{
    public class Server
    {
        private readonly HttpListener _listener = new HttpListener();

        public Server(int port)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // the listener was closed
                }
                try
                {
                    string path = context.Request.Url.AbsolutePath;
                    string answer = "INVALID_KEY";
                    if (path == "/stat")
                    {
                        Console.WriteLine("statistics: " + Uri.UnescapeDataString(context.Request.Url.Query.TrimStart('?')));
                        answer = "OK";
                    }
                    else if (path != "/license" && path != "/unregfull")
                    {
                        context.Response.StatusCode = 404;
                        answer = "";
                    }
                    byte[] body = Encoding.ASCII.GetBytes(answer);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // the client went away
                }
            }
        }

        public static void Main(string[] args)
        {
            var server = new Server(int.Parse(args[0]));
            server.Start();
            Console.WriteLine("Licence server stand-in on http://127.0.0.1:" + args[0] + "/ (Ctrl+C stops it)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
