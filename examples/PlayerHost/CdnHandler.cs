using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using Campus.BaseEngine.Utils.Settings;
using Campus.Learning.Common;

namespace PlayerHost
{
    /// <summary>
    /// cdn/&lt;TPID&gt;/&lt;файл&gt; (CDNSection CDNPath): файлы распакованных продуктов ($TMPDIR/&lt;TempDirectoryName&gt;/&lt;TPID&gt;) -
    /// слайды, звук и видео, на которые ссылаются плееры; в серверной редакции их раздает CDN.
    /// </summary>
    public class CdnHandler : IHttpHandler
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            var controller = (TController)context.Application["Controller"];
            string root = Path.GetFullPath(Path.Combine(Path.GetTempPath(),
                controller.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "TempDirectoryName"))) + Path.DirectorySeparatorChar;
            string path = context.Request.AppRelativeCurrentExecutionFilePath.Substring("~/cdn/".Length);
            string file = Path.GetFullPath(Path.Combine(root, path));
            if (!file.StartsWith(root) || !File.Exists(file))
                throw new HttpException(404, "Файл не найден.");
            context.Response.ContentType = MimeMapping.GetMimeMapping(file);
            // часть файла (Range: bytes=начало-[конец]), как ее отдает CDN: без нее браузер не перематывает звук и видео
            long length = new FileInfo(file).Length, from = 0, to = length - 1;
            Match range = Regex.Match(context.Request.Headers["Range"] ?? "", @"^bytes=(\d+)-(\d*)$");
            if (range.Success)
            {
                from = long.Parse(range.Groups[1].Value);
                if (range.Groups[2].Value != "")
                    to = Math.Min(long.Parse(range.Groups[2].Value), to);
                context.Response.StatusCode = 206;
                context.Response.AddHeader("Content-Range", "bytes " + from + "-" + to + "/" + length);
            }
            context.Response.AddHeader("Accept-Ranges", "bytes");
            context.Response.TransmitFile(file, from, to - from + 1);
        }
    }
}
