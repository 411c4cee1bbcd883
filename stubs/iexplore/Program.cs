// Stand-in for Internet Explorer (iexplore.exe), which 020 opens as `iexplore http://localhost:6588/Login.aspx`.
// It fetches the page it is given as a browser does (following redirects, keeping the cookies the site sets) and
// prints the HTTP status and the page's <title>. The web server that 020 starts just before may not listen yet:
// a refused connection is tried again for up to a minute.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace InternetExplorer
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: iexplore <url>");
                return 2;
            }
            var cookies = new CookieContainer();
            var url = new Uri(args[0]);
            DateTime giveUp = DateTime.Now.AddMinutes(1);
            for (int redirects = 0; ; )
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.AllowAutoRedirect = false;
                request.CookieContainer = cookies;
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    response = (HttpWebResponse)ex.Response;
                }
                catch (WebException ex) when (ex.Status == WebExceptionStatus.ConnectFailure && DateTime.Now < giveUp)
                {
                    Thread.Sleep(1000);
                    continue;
                }
                catch (WebException ex)
                {
                    Console.WriteLine(url + ": " + ex.Message);
                    return 1;
                }
                using (response)
                {
                    int status = (int)response.StatusCode;
                    Console.WriteLine("HTTP " + status + " " + response.StatusDescription + " " + url);
                    string location = response.Headers["Location"];
                    if (status >= 300 && status < 400 && location != null && ++redirects <= 20)
                    {
                        url = new Uri(url, location);
                        continue;
                    }
                    Match charset = Regex.Match(response.ContentType ?? "", @"charset=([\w-]+)");
                    var encoding = charset.Success ? Encoding.GetEncoding(charset.Groups[1].Value) : Encoding.UTF8;
                    string page = new StreamReader(response.GetResponseStream(), encoding).ReadToEnd();
                    Match title = Regex.Match(page, @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    Console.WriteLine(title.Success ? HttpUtility.HtmlDecode(title.Groups[1].Value.Trim()) : "(нет заголовка)");
                    return status < 400 ? 0 : 1;
                }
            }
        }
    }
}
