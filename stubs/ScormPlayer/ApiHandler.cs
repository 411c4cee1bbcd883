// Stand-in for the data model service of the Microsoft Learning Components SCORM player: the SCORM 2004 API of the
// player page (API_1484_11) reads (GET) and commits (POST) the values of an activity of the attempt here.
// GET Api.ashx?attempt=&activity= answers the stored values as "name=value" lines (values URL-encoded);
// POST with the fields attempt, activity and the cmi values stores them.
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace ScormPlayer
{
    public class ApiHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            long attempt, activity;
            if (!long.TryParse(context.Request["attempt"], out attempt) || !long.TryParse(context.Request["activity"], out activity))
            {
                context.Response.StatusCode = 400;
                return;
            }
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            if (context.Request.HttpMethod == "POST")
            {
                var values = new Dictionary<string, string>();
                foreach (string key in context.Request.Form.AllKeys)
                    if (key != null && key.StartsWith("cmi.", StringComparison.Ordinal))
                        values[key] = context.Request.Form[key];
                AttemptStore.SetValues(attempt, activity, values);
                context.Response.Write("true");
                return;
            }
            var text = new StringBuilder();
            foreach (KeyValuePair<string, string> value in AttemptStore.GetValues(attempt, activity))
                text.Append(value.Key).Append('=').Append(Uri.EscapeDataString(value.Value ?? "")).Append('\n');
            context.Response.Write(text.ToString());
        }
    }
}
