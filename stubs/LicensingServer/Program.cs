// Stand-in for the vendor's licensing webservice, which cannot be had here. It is a licence server
// that refuses every licence: it answers the login with a session cookie, the logout, and every
// UserLicenses query with an empty list, so it grants no licence, to anyone.
// Start: dotnet run --project stubs/LicensingServer -- http://127.0.0.1:5080
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace LicensingServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(args[0]);
            Console.WriteLine("Licensing webservice stand-in (refuses every licence) on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on the address and answers each request on a background thread until the listener stops.
        /// </summary>
        public static HttpListener Start(string url)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url.TrimEnd('/') + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Answer(listener.GetContext());
                    }
                    catch (Exception)
                    {
                        // A request that failed, or the listener stopping: the next request is answered as usual.
                    }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string body = "";
            if (path == "/entity/auth/login")
            {
                context.Response.Cookies.Add(new Cookie("ASP.NET_SessionId", Guid.NewGuid().ToString("N"), "/"));
            }
            else if (path.StartsWith("/entity/Licenses/") && path.EndsWith("/UserLicenses"))
            {
                context.Response.ContentType = "application/json";
                body = "[]";
            }
            else if (path != "/entity/auth/logout")
            {
                context.Response.StatusCode = 404;
            }
            context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
            context.Response.Close();
        }
    }
}
