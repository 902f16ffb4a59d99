// Stand-in for the remote licence web API (not part of the product): it refuses every request,
// with HTTP 403 and the licence server's code 625 ("Not authorized") and its message.
// Usage: LicenseServer.exe [prefix]   (default http://localhost:7112/)
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServer
{
    public static class Program
    {
        public const string Refusal = "{\"Error\":625,\"ErrorMessage\":\"Not authorized\"}";

        public static int Main(string[] args)
        {
            HttpListener listener = Start(args.Length > 0 ? args[0] : "http://localhost:7112/");
            Console.WriteLine("Licence server stand-in on " + string.Join(" ", listener.Prefixes) + ", refusing every request; Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public static HttpListener Start(string prefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = listener.GetContext();
                        Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " refused");
                        byte[] body = Encoding.UTF8.GetBytes(Refusal);
                        context.Response.StatusCode = 403;
                        context.Response.ContentType = "application/json";
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }
    }
}
