// Stand-in for the assessment service of the exam (the outside site where the assessor marks the practice-oriented part
// of 029's ExamWorkPlayer), which can't be had here. `AssessmentService.exe <port>` serves on 127.0.0.1:<port> the
// address to which the exam's control sends the student (the player's SelfRecordRedirectUrl, which the site sets,
// followed by &returnPath=<the exam's page>): /exam?StudySessionID=…&TPLessonID=…&returnPath=… answers with a form for
// the mark; the typed mark comes back as a form that posts the field `mark` to returnPath: the JSON of the player's
// AsessingMark, encrypted by ExamWorkPlayer.EncryptIt with exam_cryptKey and exam_cryptVector of
// AssessmentService.exe.config (the site's GlobalSettings of the same names), as ExamWorkPlayer decrypts it.
// returnPath names the exam page behind the site's https front end (https, default port); the form posts to its path at
// SiteUrl of the config, the site's own address.
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using Campus.Learning.UniversalPlayer.CustomPlayers.EE;

namespace Campus.Stubs.AssessmentService
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: AssessmentService.exe <port>");
                return 2;
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Assessment service: http://127.0.0.1:{0}/exam (pid {1})", port, Process.GetCurrentProcess().Id);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    if (!context.Request.Url.AbsolutePath.EndsWith("/exam", StringComparison.OrdinalIgnoreCase))
                        Answer(context.Response, 404, "Not found");
                    else if (context.Request.HttpMethod == "POST")
                        Answer(context.Response, 200, MarkForm(context.Request));
                    else
                        Answer(context.Response, 200, AssessmentForm(context.Request.QueryString["StudySessionID"],
                            context.Request.QueryString["TPLessonID"], context.Request.QueryString["returnPath"]));
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                    Answer(context.Response, 500, HttpUtility.HtmlEncode(ex.Message));
                }
            }
        }

        private static void Answer(HttpListenerResponse response, int status, string html)
        {
            byte[] body = Encoding.UTF8.GetBytes("<html><head><meta charset='utf-8'/><title>Асессирование</title></head><body>" + html + "</body></html>");
            response.StatusCode = status;
            response.ContentType = "text/html; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        /// <summary>Форма асессора: оценка практико-ориентированной части экзамена сессии (0 - не допущен)</summary>
        private static string AssessmentForm(string studySessionID, string tpLessonID, string returnPath)
        {
            return "<h2>Практико-ориентированная часть экзамена</h2><p>Сессия " + HttpUtility.HtmlEncode(studySessionID) + "</p>" +
                "<form method='post' action='exam'>" + Hidden("StudySessionID", studySessionID) + Hidden("TPLessonID", tpLessonID) +
                Hidden("returnPath", returnPath) + "<label>Оценка, % (0 - не допущен): <input type='number' name='Mark' min='0' max='100' required /></label> " +
                "<input type='submit' value='Выставить оценку' /></form>";
        }

        /// <summary>Оценка выставлена: форма, которая отправляет ее зашифрованной в поле mark на страницу экзамена</summary>
        private static string MarkForm(HttpListenerRequest request)
        {
            string text;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                text = reader.ReadToEnd();
            var form = HttpUtility.ParseQueryString(text);
            var mark = new AsessingMark
            {
                StudySessionID = new Guid(form["StudySessionID"]),
                TPLessonID = int.Parse(form["TPLessonID"]),
                Mark = int.Parse(form["Mark"])
            };
            string json = new JavaScriptSerializer().Serialize(mark);
            string encrypted = ExamWorkPlayer.EncryptIt(json, Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["exam_cryptKey"]),
                Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["exam_cryptVector"]));
            // returnPath - адрес страницы экзамена за https-фронтендом сайта (https, порт по умолчанию): у примера фронтенда
            // нет, оценка уходит на собственный адрес сайта (SiteUrl)
            var returnPath = new UriBuilder(form["returnPath"]);
            var site = new Uri(ConfigurationManager.AppSettings["SiteUrl"]);
            returnPath.Scheme = site.Scheme;
            returnPath.Host = site.Host;
            returnPath.Port = site.Port;
            Console.WriteLine("{0} -> {1}", json, returnPath);
            return "<h2>Оценка " + mark.Mark + "% выставлена</h2><form method='post' action='" + HttpUtility.HtmlAttributeEncode(returnPath.ToString()) + "'>" +
                Hidden("mark", encrypted) + "<input type='submit' value='Вернуться к экзамену' /></form>";
        }

        private static string Hidden(string name, string value)
        {
            return "<input type='hidden' name='" + name + "' value='" + HttpUtility.HtmlAttributeEncode(value) + "' />";
        }
    }
}
