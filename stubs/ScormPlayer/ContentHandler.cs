// Stand-in for the content delivery of the Microsoft Learning Components SCORM player: Content.ashx/<attempt>/<path>
// serves the file <path> of the attempt's package folder, so that relative links inside an SCO work.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;

namespace ScormPlayer
{
    public class ContentHandler : IHttpHandler
    {
        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".html", "text/html; charset=utf-8" }, { ".htm", "text/html; charset=utf-8" }, { ".js", "application/javascript; charset=utf-8" },
            { ".css", "text/css; charset=utf-8" }, { ".xml", "text/xml; charset=utf-8" }, { ".png", "image/png" }, { ".gif", "image/gif" },
            { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".mp3", "audio/mpeg" }, { ".swf", "application/x-shockwave-flash" },
        };

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string[] parts = context.Request.PathInfo.TrimStart('/').Split(new[] { '/' }, 2);
            long attempt;
            string location = parts.Length == 2 && long.TryParse(parts[0], out attempt) ? AttemptStore.GetAttempt(attempt, new List<Activity>()) : null;
            if (location == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            string root = Path.GetFullPath(location).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string file = Path.GetFullPath(Path.Combine(root, parts[1].Replace('\\', '/')));
            if (!file.StartsWith(root, StringComparison.Ordinal) || !File.Exists(file))
            {
                context.Response.StatusCode = 404;
                return;
            }
            string type;
            context.Response.ContentType = Types.TryGetValue(Path.GetExtension(file), out type) ? type : "application/octet-stream";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.WriteFile(file);
        }
    }
}
