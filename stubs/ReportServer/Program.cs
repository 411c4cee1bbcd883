// Stand-in for the institution's report server (the reports site of ReportServerUrl), which can't be had here.
// `ReportServer.exe <port>` serves on 127.0.0.1:<port> the address that 034's HttpHelper links to,
// /Report/DownLoadReport?data=<parameters>: the parameters (ReportsQueryStringParameters as JSON, zipped with the
// password of the machine key shared with the site, system.web/machineKey of ReportServer.exe.config) are unpacked
// by HttpHelper.Decode, and the answer is a PDF document of the report (its ReportFilename and parameters), made from
// HTML by Debian's wkhtmltopdf (package wkhtmltopdf; off-screen when there is no X display).
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Campus.Utils.Core.Reports;
using Newtonsoft.Json.Linq;

namespace Campus.Stubs.ReportServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: ReportServer.exe <port>");
                return 2;
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Report server: http://127.0.0.1:{0}/Report/DownLoadReport (pid {1})", port, Process.GetCurrentProcess().Id);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    if (!context.Request.Url.AbsolutePath.EndsWith("/Report/DownLoadReport", StringComparison.OrdinalIgnoreCase))
                        Answer(context.Response, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
                    else
                    {
                        JObject rsp = (JObject)JObject.Parse(HttpHelper.Decode(context.Request.QueryString["data"]))["rsp"];
                        string name = (string)rsp["ReportFilename"] ?? "report";
                        context.Response.AddHeader("Content-Disposition", "attachment; filename=" + Uri.EscapeDataString(name) + ".pdf");
                        Answer(context.Response, 200, "application/pdf", Pdf(name, (JObject)rsp["_parameters"]));
                        Console.WriteLine("{0} {1}", name, rsp["_parameters"].ToString(Newtonsoft.Json.Formatting.None));
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                    Answer(context.Response, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
                }
            }
        }

        private static void Answer(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        /// <summary>Документ отчета: его имя и таблица параметров, в PDF через wkhtmltopdf</summary>
        private static byte[] Pdf(string name, JObject parameters)
        {
            var html = new StringBuilder("<html><head><meta charset='utf-8'/></head><body><h1>" + HttpUtility.HtmlEncode(name) + "</h1><table border='1'>");
            if (parameters != null)
                foreach (var parameter in parameters)
                    html.Append("<tr><td>" + HttpUtility.HtmlEncode(parameter.Key) + "</td><td>" + HttpUtility.HtmlEncode((string)parameter.Value) + "</td></tr>");
            html.Append("</table></body></html>");

            string source = Path.GetTempFileName() + ".html", pdf = Path.ChangeExtension(source, ".pdf");
            try
            {
                File.WriteAllText(source, html.ToString(), new UTF8Encoding(false));
                var info = new ProcessStartInfo("wkhtmltopdf", "-q --encoding utf-8 \"" + source + "\" \"" + pdf + "\"")
                    { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                    info.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";
                using (Process process = Process.Start(info))
                {
                    string error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (!File.Exists(pdf) || new FileInfo(pdf).Length == 0)
                        throw new Exception("wkhtmltopdf: документ не построен (код " + process.ExitCode + "): " + error);
                }
                return File.ReadAllBytes(pdf);
            }
            finally
            {
                File.Delete(source);
                File.Delete(pdf);
            }
        }
    }
}
