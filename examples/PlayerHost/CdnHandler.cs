using System.IO;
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
            context.Response.TransmitFile(file);
        }
    }
}
