// Stand-in for UltiDev Cassini Web Server for ASP.NET 2.0: the part that lives in the application's domain.
// It listens on 127.0.0.1:<port> (HttpListener) and runs each request through ASP.NET (HttpRuntime.ProcessRequest).
// A folder is answered by its default page (the <defaultPage> argument); a folder asked for without its trailing "/"
// is redirected to it; "/x.asmx/Method" is split into the file and its path info.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;

namespace UltiDev.Cassini
{
    public sealed class Host : MarshalByRefObject
    {
        private HttpListener listener;
        private string defaultPage;
        private volatile bool stopping;
        private int requests; // in progress

        public void Start(int port, string defaultPage)
        {
            this.defaultPage = defaultPage;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            AppDomain.CurrentDomain.DomainUnload += delegate { listener.Close(); };
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Ping()
        {
        }

        /// <summary>
        /// Before a restart: new requests are answered 503, as ASP.NET answers them while it shuts an application down,
        /// and it waits until the ones in progress are answered (a page compiled while its domain is unloaded held the
        /// unload for a minute).
        /// </summary>
        public void Stop()
        {
            stopping = true;
            while (Thread.VolatileRead(ref requests) > 0)
                Thread.Sleep(100);
        }

        public AppDomain Domain
        {
            get { return AppDomain.CurrentDomain; }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // the listener is closed
                }
                ThreadPool.QueueUserWorkItem(Serve, context);
            }
        }

        private void Serve(object state)
        {
            var context = (HttpListenerContext)state;
            Interlocked.Increment(ref requests);
            try
            {
                if (stopping)
                {
                    context.Response.StatusCode = 503;
                    context.Response.Close();
                    return;
                }
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                string rawUrl = context.Request.RawUrl;
                int q = rawUrl.IndexOf('?');
                string query = q < 0 ? "" : rawUrl.Substring(q + 1);
                if (Directory.Exists(MapPath(path)))
                {
                    if (!path.EndsWith("/"))
                    {
                        context.Response.Redirect(context.Request.Url.AbsolutePath + "/" + (q < 0 ? "" : "?" + query));
                        context.Response.Close();
                        return;
                    }
                    path += defaultPage;
                }
                string pathInfo = "";
                for (int i = path.IndexOf('/', 1); i > 0; i = path.IndexOf('/', i + 1))
                {
                    if (File.Exists(MapPath(path.Substring(0, i))))
                    {
                        pathInfo = path.Substring(i);
                        path = path.Substring(0, i);
                        break;
                    }
                }
                HttpRuntime.ProcessRequest(new WorkerRequest(context, path, pathInfo, query));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try
                {
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                Interlocked.Decrement(ref requests);
            }
        }

        private static string MapPath(string path)
        {
            return Path.Combine(HttpRuntime.AppDomainAppPath, path.TrimStart('/'));
        }
    }
}
