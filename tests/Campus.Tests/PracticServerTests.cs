using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Caching;
using System.Web.Hosting;
using System.Web.Security;
using System.Web.SessionState;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.Catalog.Converter.Common.PipeLine;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.UniversalPlayer.HtmlToImage;
using Campus.Learning.Web;
using Campus.Learning.Web.Controls;
using Campus.Learning.Web.Controls.LearningProduct;
using Campus.Utils.Core.Reports;
using Mono.Data.Sqlite;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Профиль LIC с базами серверной редакции (dbPractic, ContingentC, dbMessaging, dbPlanningEvents; dbMajor рядом с
    /// dbProgressRegister) из поставляемых скриптов; в web.config - плееры 021, 022 и 029 (творческая работа), настройки
    /// сервера отчетов и папки рассылки; контроллер в домене сайта со службами Global.asax.
    /// </summary>
    public class PracticServerFixture : IDisposable
    {
        public readonly LicProfile Profile;
        public readonly ControllerHost Host;

        public PracticServerFixture()
        {
            Profile = new LicProfile(@"
  <LearningProductPlayerFactory>
    <add key='180' value='Campus.Learning.MultipleProduct.MultipleProductPlayer Campus.Learning.MultipleProduct' />
    <add key='190' value='Campus.Learning.Practic.StartPracticPlayer Campus.Learning.Practic' />
    <add key='4' value='Campus.Learning.UniversalPlayer.CustomPlayers.CreativeWork.CreativeWorkPlayer Campus.Learning.UniversalPlayer' />
  </LearningProductPlayerFactory>
  <LearningProductPlayerControls>
    <add key='180' value='Campus.Learning.MultipleProduct.ccMultipleProductPlayer Campus.Learning.MultipleProduct' />
    <add key='190' value='Campus.Learning.Practic.ccStartPracticPlayer Campus.Learning.Practic' />
  </LearningProductPlayerControls>
  <PipeLineSection>
    <ProductLoader Version='1'>
      <TPKindID>1</TPKindID>
      <command><ClassName>Campus.Learning.Review.EmptyLoader</ClassName><AssemblyName>Campus.Learning.Review</AssemblyName><InitializeString></InitializeString></command>
    </ProductLoader>
  </PipeLineSection>
  <system.web>
    <machineKey validationKey='6A1F0C3B9E2D4F5A8B7C6D5E4F3A2B1C0D9E8F7A6B5C4D3E2F1A0B9C8D7E6F5A' decryptionKey='0F1E2D3C4B5A69788796A5B4C3D2E1F00F1E2D3C4B5A6978' validation='SHA1' />
  </system.web>");
            string folder = Path.Combine(Profile.AppData, "SYDALOR", "LIC", LicProfile.ContractNumber);
            Profile.ServerDatabases("dbMajor"); // база, которую называет только SQL для dbProgressRegister (dbMajor.dbo.имя)
            Profile.ExtendConfig(
                "<section name='LearningProductPlayerControls' type='System.Configuration.DictionarySectionHandler' />" +
                "<section name='PipeLineSection' type='Campus.Catalog.Converter.Common.PipeLine.TPipeLineConfigSectionHandler, Campus.Catalog.Converter.Common' />",
                Profile.ServerDatabases("dbPractic", "ContingentC", "dbMessaging", "dbPlanningEvents") +
                "<DataBase DataBaseName='dbReports' ProviderType='SqlClient' ConnectionString='Data Source=" + Path.Combine(folder, "dbReports.mdb") + "' />", "");
            Directory.CreateDirectory(Path.Combine(Profile.Root, "mailing"));
            File.WriteAllText(Profile.ConfigFile, File.ReadAllText(Profile.ConfigFile).Replace("</GlobalSettings>",
                "<add key='DirectToPracticDocumentReport' value='DirectToPractic.rpt' />\n" +
                "<add key='ReportServerUrl' value='http://127.0.0.1:" + FreePort() + "' />\n" +
                "<add key='dbMailingPath' value='" + Path.Combine(Profile.Root, "mailing") + "' />\n" +
                "<add key='RootHtmlToImageCache' value='" + Path.Combine(Profile.Root, "HtmlToImage") + "' />\n</GlobalSettings>"));

            // тестовые строки: план договора в dbProgressRegister, строки баз серверной редакции - под их именами
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(folder, "dbProgressRegister.mdb")))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    foreach (string db in new[] { "dbMajor", "dbPractic", "ContingentC", "dbPlanningEvents" })
                        command.CommandText += "attach database '" + Path.Combine(folder, db + ".mdb") + "' as " + db + ";\n";
                    command.CommandText += File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema", "dbProgressRegister.server.sql")) +
                        File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "practic-server.sql"));
                    command.ExecuteNonQuery();
                }
            }
            Host = Profile.StartHost();
            Host.Run(h =>
            {
                // службы Global.asax; фабрика плееров серверной редакции (сайта примера examples/PlayerHost)
                TController c = h.Controller;
                c.Services.RegisterService(typeof(IHtmlToImageConverter),
                    new HtmlToImageConverter(c.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "RootHtmlToImageCache")));
                var lic = c.Services.GetService<IAbstractFactory>();
                c.Services.UnRegisterService(typeof(IAbstractFactory));
                c.Services.RegisterService(typeof(IAbstractFactory), new PlayerHost.ServerEditionFactory(lic));
                return 0;
            });
        }

        private static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            try { AppDomain.Unload(Host.Domain); } catch (AppDomainUnloadedException) { } // домен приложения ASP.NET мог уже выгрузиться
            Profile.Dispose();
        }
    }

    /// <summary>
    /// Плееры серверной редакции на своих базах: выбор типа занятия (021), начало практики (022) и страница прохождения
    /// (032) с плеером, ждущим проверки на антиплагиат.
    /// </summary>
    [Collection("LIC profile")]
    public class PracticServerTests : IClassFixture<PracticServerFixture>
    {
        private readonly ControllerHost host;

        public PracticServerTests(PracticServerFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void MultipleProductListsTheTypesChecksTheAccessAndLeadsToThePrerequisite()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession parent = LearningCommonTests.StartSession(c, 301);
                ILearningProductPlayer player = c.Services.GetService<IAbstractFactory>().LoadLearningProductPlayer(parent);
                player.Start();
                string list = Page(c, player, null);
                // творческая работа (304) закрыта методистом; рабочий учебник (302) открыт, перед ним - тест (303)
                string denied = Page(c, player, PostBack(list, "10_1_304_4"));
                string chosen = Page(c, player, PostBack(list, "10_1_303_1;10_1_302_170"));
                string next = Page(c, player, null);
                Func<string, string> options = html => string.Join("|", Regex.Matches(html, "value=\"([\\d_;]+)\"[^>]*/><label[^>]*>([^<]*)<").Cast<Match>().Select(m => m.Groups[1].Value + " " + m.Groups[2].Value));
                return new[]
                {
                    options(list),
                    denied.Contains("Требуется доступ методиста") + " " + chosen.Contains("LearningProduct.aspx?sessionID=" + parent.StudySessionID),
                    ((Campus.Learning.MultipleProduct.MultipleProductPlayer)player).GetSelectedFromMultiple_Params(),
                    Regex.Match(next, "LearningProduct.aspx\\?PersonalLessonID=\\d+&TPID=\\d+").Value + " " + next.Contains("&psessionID=" + parent.StudySessionID)
                };
            });
            Assert.Equal(new[] { "10_1_303_1;10_1_302_170 Работа с рабочим учебником|10_1_304_4 Творческая работа", "True True",
                "10_1_303_1;10_1_302_170", "LearningProduct.aspx?PersonalLessonID=303&TPID=10 True" }, result);
        }

        [Fact]
        public void StartPracticControlWritesTheTaskOnceThePracticeOrderIsIssued()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = LearningCommonTests.StartSession(c, 305);
                session.TrainingProduct.Content = PracticProduct(c);
                ILearningProductPlayer player = c.Services.GetService<IAbstractFactory>().LoadLearningProductPlayer(session);
                player.Start();
                IDbManager db = c.Services.GetService<IDbManager>();
                db["ContingentC"].ExecuteNonQuery("update Event set OrderID = null");
                string before = Page(c, player, null);
                db["ContingentC"].ExecuteNonQuery("update Event set OrderID = 55");
                string after = Page(c, player, null);
                DataRow practice = db["dbPractic"].ExecuteTable("select TaskHtml, IsTaskGenerated from ContractPractice where ContractPracticeID = 7").Rows[0];
                return new[]
                {
                    before.Contains("Комплект документов не сформирован.") + " " + after.Contains("data-sid='" + session.StudySessionID + "'"),
                    practice["TaskHtml"] + " " + practice["IsTaskGenerated"]
                };
            });
            Assert.Equal(new[] { "True True", "<p align = \"justify\">Тема 1<br><br>Описать предприятие</p> True" }, result);
        }

        [Fact]
        public void StartPracticHandlerMailsTheReportServerDocumentToTheUser()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                // договор загружается при входе учащегося; письмо - на адрес пользователя forms-аутентификации
                ((IStudyContractLoader)c.Services.GetService<IDataLoadersManager>()[c.dsProgressRegister.StudyContract]).FindStudyContracts(LicProfile.ContractNumber, "", "");
                IStudySession session = LearningCommonTests.StartSession(c, 305);
                c.Services.GetService<IAbstractFactory>().LoadLearningProductPlayer(session).Start();

                // сервер отчетов отдает PDF направления на практику
                var server = new HttpListener();
                server.Prefixes.Add(c.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "ReportServerUrl") + "/");
                server.Start();
                string asked = null;
                server.BeginGetContext(r =>
                {
                    HttpListenerContext request = server.EndGetContext(r);
                    var sent = Newtonsoft.Json.Linq.JObject.Parse(HttpHelper.Decode(request.Request.QueryString["data"]))["rsp"];
                    asked = request.Request.Url.AbsolutePath + " " + request.Request.Cookies[FormsAuthentication.FormsCookieName].Value + " " + sent["ReportFilename"] + " " +
                        sent["_parameters"]["ContractPracticeID"] + " " + sent["_parameters"]["PracticeSeasonID"];
                    byte[] pdf = Encoding.UTF8.GetBytes("%PDF-1.4 направление");
                    request.Response.OutputStream.Write(pdf, 0, pdf.Length);
                    request.Response.Close();
                }, null);
                var output = new StringWriter();
                var context = new HttpContext(new Request("StartPracticHandler.ashx", "sid=" + session.StudySessionID, null, FormsAuthentication.FormsCookieName + "=ticket", output));
                context.User = new GenericPrincipal(new GenericIdentity("u1001"), new string[0]);
                Serve(c, context, new Campus.Learning.Practic.StartPracticHandler());
                server.Close();
                // другой пользователь сайта (не учащийся договора сессии) документа по ней не получает
                var other = new HttpContext(new Request("StartPracticHandler.ashx", "sid=" + session.StudySessionID, null, FormsAuthentication.FormsCookieName + "=ticket", new StringWriter()));
                other.User = new GenericPrincipal(new GenericIdentity("u1002"), new string[0]);
                string refused = Assert.Throws<TracedException>(() => Serve(c, other, new Campus.Learning.Practic.StartPracticHandler())).Message;

                DataRow mail = c.Services.GetService<IDbManager>()["dbMessaging"].ExecuteTable(
                    "select m.MessageTypeCode, m.Address, m.XmlData, a.FilePath, a.AttachmentName from Message m inner join MessageAttachment a on a.MessageID = m.MessageID").Rows[0];
                return new[]
                {
                    output.ToString(), asked,
                    mail["MessageTypeCode"] + " " + mail["Address"] + " " + mail["AttachmentName"] + " " + mail["XmlData"].ToString().Replace("\r", "").Replace("\n", "").Replace(" ", ""),
                    File.ReadAllText((string)mail["FilePath"]),
                    refused + " " + c.Services.GetService<IDbManager>()["dbMessaging"].ExecuteScalar("select count(*) from Message")
                };
            });
            Assert.Equal(new[]
            {
                "{\"status\":\"0\",\"url\":null}", "/Report/DownLoadReport ticket DirectToPractic.rpt 7 3",
                "StartPractic ivanov@example.com Направление на практику.pdf <Data><Name>Иван</Name><SecName>Иванович</SecName><SurName>Иванов</SurName></Data>",
                "%PDF-1.4 направление", "Сессия относится к другому пользователю. 1"
            }, result);
        }

        [Fact]
        public void LearningProductPresenterHoldsACreativeWorkWhileItsMarkAwaitsTheAntiplagiarismCheck()
        {
            int[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = LearningCommonTests.StartSession(c, 304);
                // LearningProduct.aspx?sessionID: презентер продолжает сессию в ASP.NET-сессии учащегося с договором
                Func<int> open = () =>
                {
                    var state = new SessionStateItemCollection();
                    state["CurrentStudyContract"] = LicProfile.StudyContractID;
                    var context = new HttpContext(new Request("LearningProduct.aspx", "sessionID=" + session.StudySessionID, null, null, new StringWriter()));
                    context.Application["Controller"] = c;
                    SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", state,
                        new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                    HttpContext.Current = context;
                    try
                    {
                        new LearningProductPresenter { Page = new ProductPage() }.ContinueSession(session.StudySessionID);
                        return c.Services.GetService<IStudySessionLoader>().GetStudySession(session.StudySessionID).StudySessionStatusID;
                    }
                    finally
                    {
                        HttpContext.Current = null;
                    }
                };
                int held = open();
                c.Services.GetService<IDbManager>()["dbPlanningEvents"].ExecuteNonQuery("update CreativeWorkMarkNotification set Closed = 1");
                return new[] { held, open() };
            });
            Assert.Equal(new[] { 5, 2 }, result);
        }

        /// <summary>Распакованный продукт практики: профиль, тема профиля и задание темы (dsStorage.xml).</summary>
        private static string PracticProduct(TController c)
        {
            string content = Path.Combine(Path.GetTempPath(), c.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "TempDirectoryName"), "pr" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(content);
            string profile = Guid.NewGuid().ToString(), theme = Guid.NewGuid().ToString();
            File.WriteAllText(Path.Combine(content, "dsStorage.xml"), "<NorlavexScormData><Node><NodeID>" + profile + "</NodeID><Caption>Профиль</Caption></Node>" +
                "<Node><NodeID>" + theme + "</NodeID><ParentNodeID>" + profile + "</ParentNodeID><Caption>Тема 1</Caption></Node>" +
                "<Profile><NodeID>" + profile + "</NodeID></Profile><Task><TaskID>" + Guid.NewGuid() + "</TaskID><NodeID>" + theme + "</NodeID><TaskText>Описать предприятие</TaskText></Task></NorlavexScormData>");
            return content;
        }

        /// <summary>Обработчик сайта (web.config httpHandlers) с Application["Controller"], как в Global.asax.</summary>
        private static void Serve(TController c, HttpContext context, IHttpHandler handler)
        {
            HttpContext.Current = context;
            try
            {
                context.Application["Controller"] = c;
                handler.ProcessRequest(context);
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort(); // Response.End
            }
            finally
            {
                context.Response.Flush();
                HttpContext.Current = null;
            }
        }

        /// <summary>
        /// Страница прохождения занятия (LearningProduct.aspx?sessionID): элемент плеера по типу из конфигурации в форме
        /// страницы получает плеер. form - поля обратной отправки формы (null - запрос GET). Возвращает HTML.
        /// </summary>
        private static string Page(TController c, ILearningProductPlayer player, string form)
        {
            var output = new StringWriter();
            var context = new HttpContext(new Request("LearningProduct.aspx", "sessionID=" + player.StudySession.StudySessionID, form, null, output));
            HttpContext.Current = context;
            try
            {
                context.Application["Controller"] = c;
                new PlayerPage { Controller = c, Player = player, AppRelativeVirtualPath = "~/LearningProduct.aspx" }.ProcessRequest(context);
                context.Response.Flush();
                return output.ToString();
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        /// <summary>Поля обратной отправки страницы html: скрытые поля, выбор value в списке и кнопка "Выбрать".</summary>
        private static string PostBack(string html, string value)
        {
            var fields = Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\"").Cast<Match>()
                .Select(m => m.Groups[1].Value + "=" + HttpUtility.UrlEncode(HttpUtility.HtmlDecode(m.Groups[2].Value))).ToList();
            fields.Add(Regex.Match(html, "name=\"([^\"]+)\" value=\"" + Regex.Escape(value) + "\"").Groups[1].Value + "=" + HttpUtility.UrlEncode(value));
            fields.Add(Regex.Match(html, "name=\"([^\"]+)\" value=\"Выбрать\"").Groups[1].Value + "=" + HttpUtility.UrlEncode("Выбрать"));
            return string.Join("&", fields);
        }

        private class PlayerPage : System.Web.UI.Page
        {
            public TController Controller;
            public ILearningProductPlayer Player;
            private System.Web.UI.HtmlControls.HtmlForm form;

            protected override void FrameworkInitialize()
            {
                base.FrameworkInitialize();
                Controls.Add(new System.Web.UI.HtmlControls.HtmlHead());
                form = new System.Web.UI.HtmlControls.HtmlForm { ID = "form1" };
                Controls.Add(form);
            }

            protected override void OnLoad(EventArgs e)
            {
                base.OnLoad(e);
                var control = (ccBaseLearningPlayerControl)Activator.CreateInstance(PlayersTests.ControlType(Controller, Player.StudySession), Controller);
                form.Controls.Add(control);
                control.player = Player;
            }
        }

        /// <summary>LearningProduct.aspx для презентера: данные ASP.NET-сессии учащегося, сообщения об ошибках.</summary>
        private class ProductPage : ILearningProductPage
        {
            private TSessionData data;
            public HttpSessionState Session { get { return HttpContext.Current.Session; } }
            public TSessionData SessionData { get { return data ?? (data = new TSessionData(Session, HttpContext.Current.Application)); } }
            public Cache cashe { get { return HttpRuntime.Cache; } }
            public void AddErrorMessage(string Message) { throw new InvalidOperationException(Message); }
            public void PlaceLearningProductControl(ILearningProductControl control) { }
        }

        /// <summary>Запрос к сайту: GET или POST формы (application/x-www-form-urlencoded), с заголовком Cookie.</summary>
        private class Request : SimpleWorkerRequest
        {
            private readonly byte[] body;
            private readonly string cookie;

            public Request(string page, string query, string form, string cookie, TextWriter output)
                : base(page, query, output)
            {
                body = form == null ? null : Encoding.UTF8.GetBytes(form);
                this.cookie = cookie;
            }

            public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return body != null; }

            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderCookie)
                    return cookie;
                if (body != null && index == HeaderContentType)
                    return "application/x-www-form-urlencoded; charset=utf-8";
                if (body != null && index == HeaderContentLength)
                    return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }
        }
    }
}
