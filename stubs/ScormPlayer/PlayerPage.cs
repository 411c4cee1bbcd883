// Stand-in for the player page of the Microsoft Learning Components SCORM player (the page that 026 ccScormLearningControl
// opens in a frame as ScormSection.PlayerApplicationURL?sessionID=&culture=&ticket=&finished=). The ticket is the forms
// authentication ticket "AttemptID" that 026 encrypts (the machineKey is shared with the web shell); its UserData is the
// attempt (025 TScormPlayer.GetScormPlayerData). The page shows the activities of the attempt, opens an SCO in a frame
// (Content.ashx) and gives it the SCORM 2004 API (API_1484_11), which keeps the values in Api.ashx.
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;

namespace ScormPlayer
{
    public class PlayerPage : Page
    {
        protected override void Render(HtmlTextWriter writer)
        {
            Response.ContentType = "text/html";
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html>\n<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /><title>SCORM</title>");
            html.Append("<style>body{font-family:Arial,sans-serif;font-size:13px;margin:0;display:flex;height:100vh}#toc{width:220px;padding:8px;overflow:auto;border-right:1px solid #ccc}")
                .Append("#toc ul{list-style:none;padding:0;margin:0}#toc li{margin:3px 0}#toc a.current{font-weight:bold}#sco{flex:1;border:0;height:100%}</style></head><body>");

            long attempt = 0;
            FormsAuthenticationTicket ticket = null;
            try
            {
                // билет в строке запроса: "+" base64-строки билета (Mono) мог прийти пробелом
                ticket = FormsAuthentication.Decrypt((Request.QueryString["ticket"] ?? "").Replace(' ', '+'));
            }
            catch (Exception)
            {
            }
            var activities = new List<Activity>();
            if (ticket == null || ticket.Name != "AttemptID" || ticket.Expired || !long.TryParse(ticket.UserData, out attempt)
                || AttemptStore.GetAttempt(attempt, activities) == null)
            {
                html.Append("<p>Попытка не найдена или билет проигрывателя недействителен.</p></body></html>");
                writer.Write(html.ToString());
                return;
            }

            bool finished = Request.QueryString["finished"] == "true";
            html.Append("<div id=\"toc\"><ul>");
            var scos = new StringBuilder();
            foreach (Activity activity in activities)
            {
                html.Append("<li style=\"padding-left:").Append(activity.Level * 12).Append("px\">");
                if (activity.Href != null && !finished)
                {
                    html.Append("<a href=\"#\" id=\"a").Append(activity.Id).Append("\" onclick=\"ScormPlayerOpen(").Append(activity.Id).Append(");return false;\">")
                        .Append(HttpUtility.HtmlEncode(activity.Title)).Append("</a>");
                    scos.Append(scos.Length > 0 ? "," : "").Append("{id:").Append(activity.Id).Append(",href:'").Append(HttpUtility.JavaScriptStringEncode(activity.Href)).Append("'}");
                }
                else
                    html.Append("<b>").Append(HttpUtility.HtmlEncode(activity.Title)).Append("</b>");
                html.Append("</li>");
            }
            html.Append("</ul>");
            if (finished)
            {
                html.Append("<p>Попытка завершена.</p></div></body></html>");
                writer.Write(html.ToString());
                return;
            }
            html.Append("<p><button onclick=\"ScormPlayerStep(-1)\">&lt;</button> <button onclick=\"ScormPlayerStep(1)\">&gt;</button></p></div>");
            html.Append("<iframe id=\"sco\" name=\"sco\"></iframe>");
            html.Append("<script type=\"text/javascript\">\nvar ScormAttempt = ").Append(attempt).Append(";\nvar ScormScos = [").Append(scos).Append("];\n");
            html.Append(@"var ScormCurrent = -1, ScormValues = {}, ScormActive = false;
function ScormRequest(method, url, body) {
  var request = new XMLHttpRequest();
  request.open(method, url, false);
  if (body != null) request.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
  request.send(body);
  return request.responseText;
}
function ScormActivity() { return ScormCurrent >= 0 ? ScormScos[ScormCurrent].id : 0; }
window.API_1484_11 = {
  Initialize: function (p) {
    ScormValues = {};
    var lines = ScormRequest('GET', 'Api.ashx?attempt=' + ScormAttempt + '&activity=' + ScormActivity(), null).split('\n');
    for (var i = 0; i < lines.length; i++) {
      var at = lines[i].indexOf('=');
      if (at > 0) ScormValues[lines[i].substring(0, at)] = decodeURIComponent(lines[i].substring(at + 1));
    }
    ScormActive = true;
    return 'true';
  },
  Terminate: function (p) { this.Commit(''); ScormActive = false; return 'true'; },
  GetValue: function (name) { return ScormValues[name] != null ? ScormValues[name] : ''; },
  SetValue: function (name, value) { ScormValues[name] = String(value); return 'true'; },
  Commit: function (p) {
    if (!ScormActive) return 'false';
    var body = 'attempt=' + ScormAttempt + '&activity=' + ScormActivity();
    for (var name in ScormValues) body += '&' + encodeURIComponent(name) + '=' + encodeURIComponent(ScormValues[name]);
    ScormRequest('POST', 'Api.ashx', body);
    return 'true';
  },
  GetLastError: function () { return '0'; },
  GetErrorString: function (code) { return ''; },
  GetDiagnostic: function (code) { return ''; }
};
function ScormPlayerClose() {
  if (ScormActive) window.API_1484_11.Terminate('');
  document.getElementById('sco').src = 'about:blank';
}
function ScormPlayerOpen(id) {
  ScormPlayerClose();
  for (var i = 0; i < ScormScos.length; i++) {
    var link = document.getElementById('a' + ScormScos[i].id);
    if (ScormScos[i].id == id) { ScormCurrent = i; link.className = 'current'; } else link.className = '';
  }
  document.getElementById('sco').src = 'Content.ashx/' + ScormAttempt + '/' + ScormScos[ScormCurrent].href;
}
function ScormPlayerStep(step) {
  var next = ScormCurrent + step;
  if (next >= 0 && next < ScormScos.length) ScormPlayerOpen(ScormScos[next].id);
}
window.addEventListener('message', function (e) { if (e.data == 'CloseScormWindow') ScormPlayerClose(); });
if (ScormScos.length > 0) ScormPlayerOpen(ScormScos[0].id);
</script></body></html>");
            writer.Write(html.ToString());
        }
    }
}
