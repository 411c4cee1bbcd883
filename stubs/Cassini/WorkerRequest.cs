// Stand-in for UltiDev Cassini Web Server for ASP.NET 2.0: the worker request that hands one HttpListener request
// to ASP.NET and ASP.NET's answer (status, headers, cookies, body, files) back to the HttpListener response.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Hosting;
using Microsoft.Win32.SafeHandles;

namespace UltiDev.Cassini
{
    internal sealed class WorkerRequest : SimpleWorkerRequest
    {
        private readonly HttpListenerContext context;
        private readonly string filePath, pathInfo;
        private bool headersSent;

        // SimpleWorkerRequest takes a page in the application's root only (it cuts "a/b.aspx" into "a" and path info
        // "/b.aspx"): the paths are given here in full.
        public WorkerRequest(HttpListenerContext context, string filePath, string pathInfo, string query)
            : base(filePath.Substring(1), query, null)
        {
            this.context = context;
            this.filePath = filePath;
            this.pathInfo = pathInfo;
        }

        private HttpListenerRequest Request { get { return context.Request; } }
        private HttpListenerResponse Response { get { return context.Response; } }

        public override string GetRawUrl() { return Request.RawUrl; }
        public override string GetFilePath() { return filePath; }
        public override string GetFilePathTranslated() { return Path.Combine(GetAppPathTranslated(), filePath.Substring(1)); }
        public override string GetUriPath() { return filePath + pathInfo; }
        public override string GetPathInfo() { return pathInfo; }
        public override string GetHttpVerbName() { return Request.HttpMethod; }
        public override string GetHttpVersion() { return "HTTP/" + Request.ProtocolVersion; }
        public override string GetRemoteAddress() { return Request.RemoteEndPoint.Address.ToString(); }
        public override int GetRemotePort() { return Request.RemoteEndPoint.Port; }
        public override string GetLocalAddress() { return Request.LocalEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return Request.LocalEndPoint.Port; }
        public override string GetServerName() { return Request.Url.Host; }

        // "CGI/1.1", as IIS says; it also keeps Mono's HttpResponse from chunking the body itself (HttpListener does it).
        public override string GetServerVariable(string name)
        {
            return name == "GATEWAY_INTERFACE" ? "CGI/1.1" : base.GetServerVariable(name);
        }

        public override string GetKnownRequestHeader(int index)
        {
            return Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return Request.Headers[name];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            return Request.Headers.AllKeys.Where(name => GetKnownRequestHeaderIndex(name) < 0)
                .Select(name => new[] { name, Request.Headers[name] }).ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return null; }
        public override bool IsEntireEntityBodyIsPreloaded() { return false; }

        public override int ReadEntityBody(byte[] buffer, int size)
        {
            int total = 0, read;
            while (total < size && (read = Request.InputStream.Read(buffer, total, size - total)) > 0)
                total += read;
            return total;
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            Response.StatusCode = statusCode;
            Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "content-length": Response.ContentLength64 = long.Parse(value); break;
                case "content-type": Response.ContentType = WithCharset(value); break;
                case "transfer-encoding": case "connection": case "keep-alive": break; // HttpListener frames the body itself
                default: Response.Headers.Add(name, value); break;
            }
        }

        // Microsoft's ASP.NET names the charset of the text a page writes; Mono's HttpResponse means to (for text/html and
        // text/plain) but leaves it out.
        private static string WithCharset(string contentType)
        {
            var context = System.Web.HttpContext.Current;
            if ((contentType != "text/html" && contentType != "text/plain") || context == null)
                return contentType;
            return contentType + "; charset=" + context.Response.ContentEncoding.WebName;
        }

        public override void SendCalculatedContentLength(int contentLength) { Response.ContentLength64 = contentLength; }
        public override void SendCalculatedContentLength(long contentLength) { Response.ContentLength64 = contentLength; }
        public override bool HeadersSent() { return headersSent; }
        public override bool IsClientConnected() { return true; }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            headersSent = true;
            if (length > 0)
                Response.OutputStream.Write(data, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = File.OpenRead(filename))
                SendFile(file, offset, length);
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            using (var file = new FileStream(new SafeFileHandle(handle, false), FileAccess.Read))
                SendFile(file, offset, length);
        }

        private void SendFile(FileStream file, long offset, long length)
        {
            if (length < 0)
                length = file.Length - offset;
            file.Seek(offset, SeekOrigin.Begin);
            var buffer = new byte[64 * 1024];
            int read;
            while (length > 0 && (read = file.Read(buffer, 0, (int)Math.Min(buffer.Length, length))) > 0)
            {
                SendResponseFromMemory(buffer, read);
                length -= read;
            }
        }

        public override void FlushResponse(bool finalFlush)
        {
        }

        public override void EndOfRequest()
        {
            try
            {
                Response.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
