using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Campus.BaseEngine.DataAccess;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.Review;
using Campus.Learning.SpokenReport;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Профиль LIC с базами серверной редакции (dbProgressDoc, dbReviewing, dbPlanningEvents рядом с файлами профиля),
    /// плеерами рецензирования (023) и устных отчетов (027) в web.config и папками эталонов и образцов нарушений.
    /// </summary>
    public class ReviewServerFixture : IDisposable
    {
        public readonly LicProfile Profile;
        public readonly ControllerHost Host;

        public ReviewServerFixture()
        {
            string review = "Campus.Learning.Review.ReviewPlayer Campus.Learning.Review", control = "Campus.Learning.Review.ReviewControl Campus.Learning.Review";
            Profile = new LicProfile(@"
  <LearningProductPlayerFactory>
    <add key='137' value='" + review + @"' />
    <add key='150' value='" + review + @"' />
    <add key='160' value='Campus.Learning.SpokenReport.SpokenReportPlayer Campus.Learning.SpokenReport' />
  </LearningProductPlayerFactory>
  <LearningProductPlayerControls>
    <add key='137' value='" + control + @"' />
    <add key='150' value='" + control + @"' />
    <add key='160' value='Campus.Learning.SpokenReport.SpokenReportControl Campus.Learning.SpokenReport' />
  </LearningProductPlayerControls>");
            Profile.ExtendConfig("<section name='LearningProductPlayerControls' type='System.Configuration.DictionarySectionHandler' />",
                Profile.ServerDatabases("dbProgressDoc", "dbReviewing", "dbPlanningEvents"), "");

            // эталоны и образцы нарушений: папки подвидов занятий "[подвид]" (содержимое файлов - метка для проверки выгрузки)
            string works = Path.Combine(Profile.Root, "works");
            foreach (string kind in new[] { "137", "150" })
                foreach (string[] file in new[] { new[] { "delict", "Нарушения", "Плагиат", "D1" }, new[] { "delict", "Нарушения", "Чужая тема", "D2" },
                    new[] { "etalon", "Эталоны", "Образец 1", "E1" }, new[] { "etalon", "Эталоны", "Образец 2", "E2" } })
                {
                    string folder = Path.Combine(works, file[0], file[1] + " [" + kind + "]");
                    Directory.CreateDirectory(folder);
                    File.WriteAllText(Path.Combine(folder, file[2] + ".doc"), file[3]);
                }
            File.WriteAllText(Profile.ConfigFile, File.ReadAllText(Profile.ConfigFile).Replace("</GlobalSettings>",
                "<add key='DelictWorkPath' value='" + Path.Combine(works, "delict") + "' />\n<add key='EtalonWorkPath' value='" + Path.Combine(works, "etalon") + "' />\n</GlobalSettings>"));

            // данные - в dbProgressRegister профиля (подписи строк edu_* - как у профиля) и в присоединенных к нему базах сервера
            string profile = Path.Combine(Profile.AppData, "SYDALOR", "LIC", LicProfile.ContractNumber), script = Path.Combine(Profile.Root, "review-server.sql");
            File.WriteAllText(script, string.Concat(new[] { "dbProgressDoc", "dbReviewing", "dbPlanningEvents" }.Select(db => "attach database '" + Path.Combine(profile, db + ".mdb") + "' as " + db + ";\n"))
                + File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "review-server.sql"))
                + File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema", "dbProgressRegister.server.sql")));
            LicProfile.CreateDb(Path.Combine(profile, "dbProgressRegister.mdb"), script);
            Host = Profile.StartHost();
        }

        public void Dispose()
        {
            try { AppDomain.Unload(Host.Domain); } catch (AppDomainUnloadedException) { }
            Profile.Dispose();
        }
    }

    /// <summary>
    /// Рецензирование работ (023) и оценивание устных отчетов (027) серверной редакции: элементы на странице занятия,
    /// обработчики ReviewHandler.ashx и SpokenReportHandler.ashx с ASP.NET-сессией пользователя, завершение рецензии.
    /// </summary>
    [Collection("LIC profile")]
    public class ReviewServerTests : IClassFixture<ReviewServerFixture>
    {
        private readonly ControllerHost host;

        public ReviewServerTests(ReviewServerFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void ReviewOfReferatRecensesServesFiveWorksAndMarksTheSubmittedReview()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = LearningCommonTests.StartSession(c, 301);
                var player = (ReviewPlayer)PlayersTests.CreatePlayer(c, session);
                player.Start();
                string page = PlayersTests.RenderPage(c, player, PlayersTests.ControlType(c, session));
                string id = "session_id=" + session.StudySessionID;
                string find = Call(c, id + "&action=find", null, new ReviewHandler());
                var init = JObject.Parse(Call(c, id + "&action=initialize", null, new ReviewHandler()).Substring(4));

                // позиции работ - по темам (у эталонов и образцов нарушений - имена файлов)
                string[] themes = init["theme"].ToObject<string[]>();
                int own = Array.IndexOf(themes, "Квадратные уравнения") + 1, delict = Array.IndexOf(themes, "Плагиат") + 1, etalon = Array.IndexOf(themes, "Образец 1") + 1;
                string downloads = Call(c, id + "&action=creative_work&pos=" + delict, null, new ReviewHandler()) + "|" + Call(c, id + "&action=creative_work&pos=" + own, null, new ReviewHandler())
                    + "|" + Call(c, id + "&action=resource&pos=" + own, null, new ReviewHandler());
                // творческая работа учащегося за проверкой лицензии Aspose: документ из базы читается, замена Aspose не сохраняет его без лицензии
                FieldInfo licence = typeof(CreativeWorkLoader).GetField("LicenseLoaded", BindingFlags.NonPublic | BindingFlags.Static);
                licence.SetValue(null, true);
                string behindLicence;
                try { new CreativeWorkLoader(c, new Guid("a1000000-0000-0000-0000-000000000001")).Load(); behindLicence = "loaded"; }
                catch (Exception e) { behindLicence = e.InnerException.Message; }
                finally { licence.SetValue(null, false); }

                for (int pos = 1; pos <= 5; pos++)
                    Call(c, id + "&action=update&pos=" + pos, themes[pos - 1] == "Плагиат" || themes[pos - 1] == "Чужая тема" ? "delicts=3"
                        : "delicts=0&professionalism=p&communication=c&goodAdvice=g&professionalismMark=" + (pos == own ? "4&communicationMark=3.5" : "5&communicationMark=4.5"), new ReviewHandler());
                string submit = Call(c, "", null, new Act { Run = () => player.ProcessData().ToString() });
                Func<int, string> mark = pos => System.Xml.Linq.XElement.Parse(Encoding.UTF8.GetString(session.GetState(pos)).TrimStart('\uFEFF')).Attribute("mark").Value;
                return new[] {
                    page.Contains("Студенческая экспертная оценка реферат-рецензии") + " " + page.Contains("1. Профессионализм") + " " + page.Contains(">Плагиат<") + " " + page.Contains("Опоздание"),
                    find, string.Join(",", themes.OrderBy(t => t)), string.Join(",", init["discip"].ToObject<string[]>().OrderBy(t => t)), init["resource"].ToObject<int[]>().Sum() + " " + init["resource"][own - 1],
                    downloads, behindLicence, submit + " " + session.ProcComplete + " " + mark(own) + mark(etalon) + mark(delict) };
            });
            Assert.Equal(new[] { "True True True False", "200 { \"ready\": true, \"fault\": false, \"message\": \"\" }",
                "Квадратные уравнения,Образец 1,Образец 2,Плагиат,Чужая тема", ",,,,Математика", "1 1",
                "200 D1|404 |302 http://library.example/algebra.pdf", "Aspose.Words: работа с документом требует лицензии.", "200 True 100 212" }, result);
        }

        [Fact]
        public void ExpiredReviewThatMissesADelictNotifiesTheExperts()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = LearningCommonTests.StartSession(c, 302);
                var player = (ReviewPlayer)PlayersTests.CreatePlayer(c, session);
                player.Start();
                string id = "session_id=" + session.StudySessionID;
                Call(c, id + "&action=find", null, new ReviewHandler());
                var self = JObject.Parse(Call(c, id + "&action=initializeself", null, new ReviewHandler()).Substring(4));
                for (int pos = 1; pos <= 5; pos++)
                    Call(c, id + "&action=update&pos=" + pos, "delicts=0&professionalism=p&communication=c&goodAdvice=g&professionalismMark=4&communicationMark=4", new ReviewHandler());
                player.SessionExpired = true;
                string submit = Call(c, "", null, new Act { Run = () => player.ProcessData().ToString() });
                var notice = c.Services.GetService<IDbManager>()["dbPlanningEvents"].ExecuteTable("select NotificationKind, StudyContractID from Notification").Rows[0];

                // новая рецензия берет те же файлы эталонов и нарушений: их строки Work не повторяются
                Call(c, "session_id=" + LearningCommonTests.StartSession(c, 302).StudySessionID + "&action=find", null, new ReviewHandler());
                object works = c.Services.GetService<IDbManager>()["dbReviewing"].ExecuteScalar("select count(*) from Work where Url like '%[137]%'");
                return new[] { self["range"][0].Count() + " " + self["data"].Count(), submit + " " + session.ProcComplete + " " + session.MarkKind.MarkKindID, notice[0] + " " + notice[1], works.ToString() };
            });
            Assert.Equal(new[] { "4 5", "200 True 0 4", "ExpertsDelictEvaluation 1001", "4" }, result);
        }

        [Fact]
        public void SpokenReportControlAndHandlerGiveTheSettingsAndTheWorksToRate()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = LearningCommonTests.StartSession(c, 303);
                ILearningProductPlayer player = PlayersTests.CreatePlayer(c, session);
                player.Start();
                string page = PlayersTests.RenderPage(c, player, PlayersTests.ControlType(c, session));
                string works = Call(c, "session_id=" + session.StudySessionID + "&action=initialize", null, new SpokenReportHandler());
                string first = new Guid(session.GetState(101)) + " " + session.GetState(102).Length;
                // работы - в порядке их позиций в сессии (позиция работы в списке - позиция ее оценки)
                session.SetState(101, new Guid("b2000000-0000-0000-0000-000000000002").ToByteArray());
                session.SetState(102, new Guid("b2000000-0000-0000-0000-000000000001").ToByteArray());
                c.Services.GetService<IStudySessionLoader>().SaveSession(session);
                string order = string.Join(" ", Regex.Matches(Call(c, "session_id=" + session.StudySessionID + "&action=initialize", null, new SpokenReportHandler()),
                    "\"id\":\"b2[0-]*(\\d)\"").Cast<Match>().Select(m => m.Groups[1].Value));
                return new[] { page.Contains("SpokenReport.delictList = [{ key: 1, value: \"Плагиат\" }, { key: 3, value: \"Несоответствие теме\" }];") + " " + page.Contains("{ key: 1, value: \"отлично\" }"),
                    works, first, order };
            });
            Assert.Equal(new[] { "True True", "200 [{\"criteria\":[{\"caption\":\"Содержание\",\"name\":\"content\",\"weight\":0.7},{\"caption\":\"Замечания\",\"name\":\"remark\",\"weight\":null}],"
                + "\"discip\":\"Математика\",\"id\":\"b2000000-0000-0000-0000-000000000001\",\"ranges\":[{\"mark\":4,\"maxValue\":39,\"minValue\":0},{\"mark\":3,\"maxValue\":79,\"minValue\":40},{\"mark\":1,\"maxValue\":100,\"minValue\":80}],"
                + "\"rating\":null,\"theme\":\"Решение уравнений\",\"url\":\"\\/reports\\/1002.mp3\"}]", "b2000000-0000-0000-0000-000000000001 0", "2 1" }, result);
        }

        private static readonly SessionStateItemCollection UserSession = new SessionStateItemCollection();

        /// <summary>
        /// Запрос к обработчику сайта с ASP.NET-сессией пользователя (одной на все запросы), Application["Controller"] - как
        /// в Global.asax; form - тело POST. Возвращает код ответа и текст ответа или адрес перенаправления.
        /// </summary>
        private static string Call(TController c, string query, string form, IHttpHandler handler)
        {
            var output = new StringWriter();
            var context = new HttpContext(new Request(query, form, output));
            HttpContext.Current = context;
            try
            {
                context.Application["Controller"] = c;
                SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("review", UserSession,
                    new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                handler.ProcessRequest(context);
                context.Response.Flush();
                return context.Response.StatusCode + " " + (context.Response.RedirectLocation ?? output.ToString());
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        /// <summary>Действие в запросе пользователя (как ReviewControl при отправке рецензии и страница занятия при ее просрочке).</summary>
        private class Act : IHttpHandler, IRequiresSessionState
        {
            public Func<string> Run;
            public bool IsReusable { get { return false; } }
            public void ProcessRequest(HttpContext context) { context.Response.Write(Run()); }
        }

        private class Request : SimpleWorkerRequest
        {
            private readonly byte[] body;

            public Request(string query, string form, TextWriter output)
                : base("handler.ashx", query, output)
            {
                body = form == null ? null : Encoding.UTF8.GetBytes(form);
            }

            public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return body != null; }

            public override string GetKnownRequestHeader(int index)
            {
                if (body != null && index == HeaderContentType)
                    return "application/x-www-form-urlencoded; charset=utf-8";
                if (body != null && index == HeaderContentLength)
                    return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }
        }
    }
}
