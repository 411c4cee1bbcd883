using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.Utils.Settings;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.CheckRequirements.MSWord;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.Summary;
using Campus.Learning.UniversalPlayer;
using Campus.Learning.UniversalPlayer.CustomPlayers.CreativeWork;
using Campus.Learning.UniversalPlayer.CustomPlayers.EE;
using Mono.Data.Sqlite;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Серверная редакция: web.config с плеерами и элементами штудирования и реферат-рецензии (028), экзамена, творческой
    /// работы и курса (029), базы MS SQL (файлы SQLite замены SqlClient) из поставляемых скриптов рядом с базами профиля
    /// (dbProgressRegister и dbBELRONOResult контроллер открывает через Jet), каталог dbCatalog - такая же база сервера.
    /// </summary>
    public class CreativeServerFixture : IDisposable
    {
        public readonly LicProfile Profile;
        public readonly ControllerHost Host;

        public CreativeServerFixture()
        {
            Profile = new LicProfile(@"<LearningProductPlayerFactory>
    <add key='127' value='Campus.Learning.Summary.TSummaryPlayer Campus.Learning.Summary' />
    <add key='128' value='Campus.Learning.Summary.ReferatRecensePlayer Campus.Learning.Summary' />
    <add key='129' value='Campus.Learning.UniversalPlayer.CustomPlayers.EE.ExamWorkPlayer Campus.Learning.UniversalPlayer' />
    <add key='130' value='Campus.Learning.UniversalPlayer.CustomPlayers.CreativeWork.CreativeWorkPlayer Campus.Learning.UniversalPlayer' />
    <add key='121' value='Campus.Learning.UniversalPlayer.CustomPlayers.CreativeWork.CreativeWorkPlayer Campus.Learning.UniversalPlayer' />
    <add key='131' value='Campus.Learning.UniversalPlayer.TUniversalPlayer Campus.Learning.UniversalPlayer' />
  </LearningProductPlayerFactory>
  <LearningProductPlayerControls>
    <add key='127' value='Campus.Learning.Summary.ccSummaryControl Campus.Learning.Summary' />
    <add key='128' value='Campus.Learning.Summary.ccReferatControl Campus.Learning.Summary' />
  </LearningProductPlayerControls>
  <CDNSection>
    <cdnSetting CDNPath='http://cdn.example/products' />
    <cdnSetting CDNPath='http://cdn7.example/products' UserTypeID='7' />
  </CDNSection>");
            string folder = Path.Combine(Profile.AppData, "SYDALOR", "LIC", LicProfile.ContractNumber);
            string schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema");
            string databases = Profile.ServerDatabases("dbProgressDoc", "dbDictionary", "dbExtraction", "dbReviewing", "dbPlanningEvents", "ContingentC");
            // каталог сервера - база dbCatalog рядом с dbProgressRegister, который называет ее таблицы (dbCatalog.dbo.Resource)
            LicProfile.CreateDb(Path.Combine(folder, "dbCatalog.mdb"), Path.Combine(schema, "catalog.sql"));
            string config = Regex.Replace(File.ReadAllText(Profile.ConfigFile), "<DataBase DataBaseName='dbCatalog'[^>]*/>",
                "<DataBase DataBaseName='dbCatalog' ProviderType='SqlClient' ConnectionString='Data Source=" + Path.Combine(folder, "dbCatalog.mdb") + "' />");
            File.WriteAllText(Profile.ConfigFile, config.Replace("</GlobalSettings>",
                "<add key='AllowHtmlToImage' value='false' />\n<add key='SkipConvertTPKindIDs' value='' />\n" +
                "<add key='RootHtmlToImageCache' value='" + Path.Combine(Profile.Root, "HtmlToImage") + "' />\n" +
                "<add key='exam_cryptKey' value='0123456789ABCDEF' />\n<add key='exam_cryptVector' value='FEDCBA9876543210' />\n</GlobalSettings>"));
            Profile.ExtendConfig(
                "<section name='LearningProductPlayerControls' type='System.Configuration.DictionarySectionHandler' />\n" +
                "<section name='CDNSection' type='Campus.Learning.Common.CDN.TCDNSectionHandler, Campus.Learning.Common' />\n",
                databases, "");

            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            LicProfile.Execute(Path.Combine(folder, "dbBELRONOResult.mdb"), File.ReadAllText(Path.Combine(schema, "NorlavexUniversal.sql")));
            LicProfile.Execute(Path.Combine(folder, "dbProgressDoc.mdb"), Attach(folder, "dbDictionary", "dbExtraction") + File.ReadAllText(Path.Combine(data, "creative-work.sql")));
            // колонки сервера, данные (с присоединенными базами; путь файла ресурса ТКДБ продукта штудирования), подпись профиля
            string script = Path.Combine(Profile.Root, "creative-server.sql");
            File.WriteAllText(script, File.ReadAllText(Path.Combine(schema, "dbProgressRegister.server.sql")) +
                Attach(folder, "dbBELRONOResult", "dbCatalog", "dbProgressDoc", "dbDictionary", "dbReviewing", "ContingentC") +
                File.ReadAllText(Path.Combine(data, "creative-server.sql")) +
                "update dbCatalog.Resource_TKDB set UrlLink = '" + Path.Combine(Profile.Root, "summary.pdf") + "' where ResourceID = 6;");
            LicProfile.CreateDb(Path.Combine(folder, "dbProgressRegister.mdb"), script);
            File.WriteAllText(Path.Combine(Profile.Root, "summary.pdf"), "%PDF-1.4 образец конспекта");
            // работа учащегося (Word 2003 XML), отвечающая шаблону творческой работы creative-work.sql
            File.Copy(Path.Combine(data, "creative-work.xml"), Path.Combine(Profile.Root, "creative-work.xml"));
            Host = Profile.StartHost();
        }

        private static string Attach(string folder, params string[] names)
        {
            return string.Concat(names.Select(n => "attach database '" + Path.Combine(folder, n + ".mdb") + "' as " + n + ";\n"));
        }

        public void Dispose()
        {
            try { AppDomain.Unload(Host.Domain); } catch (AppDomainUnloadedException) { } // домен приложения ASP.NET мог уже выгрузиться
            Profile.Dispose();
        }
    }

    /// <summary>
    /// Плееры, элементы и модуль серверной редакции (028, 029) на базах из поставляемых скриптов.
    /// </summary>
    [Collection("LIC profile")]
    public class CreativeServerTests : IClassFixture<CreativeServerFixture>
    {
        private readonly ControllerHost host;

        public CreativeServerTests(CreativeServerFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void SummaryControlShowsTheMaterialWithItsAuthorsAndTheProductResources()
        {
            string html = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 301, 10);
                session.TrainingProduct.Content = WriteProduct(c, "TP10", ds =>
                {
                    DataRow file = ds.Tables["AdditionalFile"].NewRow();
                    file["NodeID"] = new Guid(AddNode(ds, "Бинарные данные", null, "Учебник").NodeID);
                    file["FileName"] = "lecture.pdf";
                    ds.Tables["AdditionalFile"].Rows.Add(file);
                });
                ILearningProductPlayer player = PlayersTests.CreatePlayer(c, session);
                player.Start();
                return PlayersTests.RenderPage(c, player, PlayersTests.ControlType(c, session));
            });
            Assert.Contains("id=lecture.pdf\" target=\"_blank\">Петров Петр Петрович. Алгебра, курс</a>", html);
            Assert.Contains("<a href=\"http://www.algebra.example/tasks\" target=\"_blank\">Задачник по алгебре</a>", html);
            Assert.DoesNotContain("old.example", html);
        }

        [Fact]
        public void ReferatControlShowsTheChosenMaterialAndTheSelfReview()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 302, 10);
                var player = (ReferatRecensePlayer)PlayersTests.CreatePlayer(c, session);
                player.Start();
                string html = PlayersTests.RenderPage(c, player, PlayersTests.ControlType(c, session));
                ReferatLinkInfo kept = ReferatLinkInfo.FromByteArray(c.Services.GetService<IStudySessionLoader>().GetState(session.StudySessionID, 2));
                return new[]
                {
                    Regex.Match(html, "<a href='lib_[^']*'>[^<]*</a>").Value,
                    kept.LinkType + " " + kept.TPID + " " + kept.ResourceID + " " + kept.ThemeName,
                    (html.Contains("1. Профессионализм") && html.Contains("2. Коммуникативность")).ToString(),
                };
            });
            Assert.Equal(new[]
            {
                "<a href='lib_" + HttpUtility.UrlEncode("library.example/linear.pdf") + "'>Петров Петр Петрович. Линейные уравнения, ТКДБ</a>",
                "tkdb 40 5 Линейные уравнения, ТКДБ",
                "True",
            }, result);
        }

        [Fact]
        public void SummaryModuleServesTheResourceFileOfTheModuleSummary()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 301, 10);
                Func<string, string> request = query =>
                {
                    var output = new StringWriter();
                    var context = new HttpContext(new SimpleWorkerRequest("summary.aspx", query, output));
                    HttpContext.Current = context;
                    try
                    {
                        context.Application["Controller"] = c;
                        typeof(SummaryHttpModule).GetMethod("OnBeginRequest", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(new SummaryHttpModule(), new object[] { null, EventArgs.Empty });
                        context.Response.Flush();
                        return context.Response.StatusCode + " " + output;
                    }
                    finally
                    {
                        HttpContext.Current = null;
                    }
                };
                return new[]
                {
                    request("action=getres&tpid=10&sid=" + session.StudySessionID),
                    request("action=getres&tpid=40&sid=" + session.StudySessionID),
                };
            });
            Assert.Equal(new[] { "200 %PDF-1.4 образец конспекта", "404 " }, result);
        }

        [Fact]
        public void ReferatSubmissionStoresTheWorkWithItsThemeAndMaterialAndFinishes()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                c.Services.GetService<IDbManager>()["dbProgressDoc"].ExecuteNonQuery("delete from CreativeWorkResource; delete from CreativeWork");
                IStudySession session = StartSession(c, 302, 10);
                var player = (ReferatRecensePlayer)PlayersTests.CreatePlayer(c, session);
                player.Start();
                int finished = 0;
                player.OnLearningFinished += (s, e) => finished++;
                session.SetState(61, Encoding.UTF8.GetBytes(Rating));
                c.Services.GetService<IStudySessionLoader>().SaveSession(session);
                // загрузка и отправка - как по кнопке страницы, за проверкой лицензии Aspose.Words: документ в 3317 знаков
                // не принимается, в 6120 - принимается
                string document = File.ReadAllText(Path.Combine(c.ApplicationBasePath, "..", "creative-work.xml"));
                byte[] referat = Encoding.UTF8.GetBytes(document.Replace("<o:CharactersWithSpaces>3317<", "<o:CharactersWithSpaces>6120<"));
                FieldInfo licence = typeof(ReferatRecensePlayer).GetField("LicenseLoaded", BindingFlags.NonPublic | BindingFlags.Static);
                licence.SetValue(null, true);
                string refused;
                try
                {
                    try { player.SaveDoc(Encoding.UTF8.GetBytes(document), "short.doc"); refused = "accepted"; }
                    catch (Exception ex) { refused = ex.Message; }
                    player.SaveDoc(referat, "referat.doc");
                    player.ProcessDocument_disableNorm(player.StudySession.GetState(1), "referat.doc");
                }
                finally
                {
                    licence.SetValue(null, false);
                }
                IDbManager db = c.Services.GetService<IDbManager>();
                DataRow work = db["dbProgressDoc"].ExecuteTable("select * from CreativeWork").Rows.Cast<DataRow>().Single();
                DataRow material = db["dbProgressDoc"].ExecuteTable("select * from CreativeWorkResource").Rows.Cast<DataRow>().Single();
                IStudySession saved = c.Services.GetService<IStudySessionLoader>().GetStudySession(session.StudySessionID);
                return new[]
                {
                    work["Theme"] + " | " + db["dbDictionary"].ExecuteScalar("select Name from fa_TermTopic where TermTopicID = " + work["TermTopicID"])
                        + " | " + work["WorkTemplateID"] + " " + work["WorkFileName"] + " " + work["MarkKindID"] + " " + (((byte[])work["WorkFile"]).Length == referat.Length),
                    material["TPKindID"] + " " + material["ResourceID"] + " " + (new Guid(saved.GetState(101)) == (Guid)work["CreativeWorkID"]),
                    Regex.Match(Encoding.UTF8.GetString(saved.GetState(61)), "<review mark=\"\\d+\"").Value,
                    finished + " " + player.StudySession.ProcComplete + " " + player.StudySession.MarkKindID + " " + player.GetOriginalityPercent(),
                    refused,
                };
            });
            Assert.Equal(new[]
            {
                "Линейные уравнения, ТКДБ | Линейные уравнения, ТКДБ | 6 referat.doc 1 True",
                "145 5 True",
                "<review mark=\"2\"",
                "1 100 1 70",
                "Текст реферат-рецензии должен содержать минимум 5400 символов",
            }, result);
        }

        [Fact]
        public void UniversalPlayerTakesTheContentFromTheCdnOfTheStudentAttribute()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 306, 10);
                session.TrainingProduct.Content = WriteProduct(c, "CDN10", ds =>
                {
                    var root = AddNode(ds, "группа", null, "Курс");
                    DataRow text = ds.Tables["TextData"].NewRow();
                    text["NodeID"] = new Guid(AddNode(ds, "HTMLText", root, "Текст").NodeID);
                    text["HTMLText"] = "<p>Формула: <img src=\"formula.png\"/></p>";
                    ds.Tables["TextData"].Rows.Add(text);
                    DataRow video = ds.Tables["AdditionalFile"].NewRow();
                    video["NodeID"] = new Guid(AddNode(ds, "FlashVideo", root, "Видео").NodeID);
                    video["FileName"] = "lecture.flv";
                    ds.Tables["AdditionalFile"].Rows.Add(video);
                });
                var player = (TUniversalPlayer)PlayersTests.CreatePlayer(c, session);
                player.Start();
                return player.GetMenuData().OrderBy(i => i.Caption).Select(i => (string)player.GetNodeController(i).GetNodeData()).ToArray();
            });
            Assert.Equal(new[] { "http://cdn7.example/products/10/lecture.flv", "<p>Формула: <img src=\"http://cdn7.example/products/10/formula.png\"/></p>" }, result);
        }

        [Fact]
        public void FailedExamStoresTheNotPassedEventWithTheThemesToRepeat()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                c.Services.GetService<IDbManager>()["dbPlanningEvents"].ExecuteNonQuery("delete from PlanningEvent");
                IStudySession session = StartSession(c, 303, 10);
                session.TrainingProduct.Content = WriteProduct(c, "EX10", ds =>
                {
                    var root = AddNode(ds, "группа", null, "Экзамен");
                    foreach (string theme in new[] { "Алгебра", "Геометрия" })
                        AddNode(ds, "4", AddNode(ds, "группа", root, theme), "Вопрос: " + theme);
                });
                var player = (ExamWorkPlayer)PlayersTests.CreatePlayer(c, session);
                player.Start();
                player.Finish();
                return c.Services.GetService<IDbManager>()["dbPlanningEvents"].ExecuteTable("select * from PlanningEvent").Rows.Cast<DataRow>()
                    .Select(r => r["EventKind"] + " " + r["StudyContractID"] + " " + r["PersonalLessonID"] + " " + string.Concat(r["Text"].ToString().Split('\n').OrderBy(t => t))).ToArray();
            });
            Assert.Equal(new[] { "ExamNotPassed 1001 303 <li>Алгебра</li><li>Геометрия</li>" }, result);
        }

        [Fact]
        public void AsessorsZeroMarkComesBackEncryptedAndTheExamNotPassedEventIsStoredBeforeThePageEndsTheRequest()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                c.Services.GetService<IDbManager>()["dbPlanningEvents"].ExecuteNonQuery("delete from PlanningEvent");
                IStudySession session = StartSession(c, 303, 10);
                session.TrainingProduct.Content = WriteProduct(c, "EX10", ds => AddNode(ds, "4", AddNode(ds, "группа", AddNode(ds, "группа", null, "Экзамен"), "Алгебра"), "Вопрос"));
                var player = (ExamWorkPlayer)PlayersTests.CreatePlayer(c, session);
                player.Start();
                // служба асессирования вернула оценку 0 (не допущен), зашифрованную ключом и вектором GlobalSettings;
                // завершение занятия сайт заканчивает переходом к результату (Response.Redirect прерывает запрос)
                var settings = c.Services.GetService<IConfigSettings>();
                string mark = ExamWorkPlayer.EncryptIt("{\"StudySessionID\":\"" + session.StudySessionID + "\",\"Mark\":0,\"TPLessonID\":0}",
                    Encoding.UTF8.GetBytes(settings.GetStringItem("GlobalSettings", "exam_cryptKey")), Encoding.UTF8.GetBytes(settings.GetStringItem("GlobalSettings", "exam_cryptVector")));
                player.OnLearningFinished += (s, e) => { throw new InvalidOperationException("переход к результату"); };
                try { PlayersTests.RenderPage(c, player, typeof(ссExamWorkPlayer), "mark=" + HttpUtility.UrlEncode(mark)); }
                catch (Exception) { }
                return c.Services.GetService<IDbManager>()["dbPlanningEvents"].ExecuteTable("select * from PlanningEvent").Rows.Cast<DataRow>()
                    .Select(r => r["EventKind"] + " " + r["PersonalLessonID"] + " " + r["Text"]).ToArray();
            });
            Assert.Equal(new[] { "ExamNotPassed 303 <li>Алгебра</li>" }, result);
        }

        [Fact]
        public void CreativeWorkKeepsTheThemeAndGivesTheTemplateAndTheOriginalityThreshold()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                Func<int, string> themes = lesson =>
                {
                    var player = (CreativeWorkPlayer)PlayersTests.CreatePlayer(c, StartSession(c, lesson, 50));
                    player.Start();
                    // первая загрузка работы находит тему и запоминает ее в сессии, вторая читает запомненную
                    ThemeModel first = player.GetCurrentTheme(), second = player.GetCurrentTheme();
                    return first.Name + " " + first.TermTopicID + " | " + second.Name + " " + second.TermTopicID + " " + second.ExtendedName;
                };
                var creative = (CreativeWorkPlayer)PlayersTests.CreatePlayer(c, StartSession(c, 304, 50));
                var template = (TWebResource)creative.GetAdditionalData("template");
                return new[] { themes(304), themes(305), template.FileName + " " + BitConverter.ToString(template.Content), creative.GetOriginalityPercent().ToString() };
            });
            Assert.Equal(new[]
            {
                "Анализ затрат предприятия 7 | Анализ затрат предприятия 7 ",
                "Анализ затрат предприятия 7 | Анализ затрат предприятия 7 Анализ затрат промышленного предприятия в условиях кризиса",
                "template.doc D0-CF-11-E0-A1-B1-1A-E1",
                "75.5",
            }, result);
        }

        [Fact]
        public void CreativeWorkPassingTheNormocontrolIsStoredWithItsReportAndSelfRatingAndFinishes()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                c.Services.GetService<IDbManager>()["dbProgressDoc"].ExecuteNonQuery("delete from CreativeWorkResource; delete from CreativeWork");
                IStudySession session = StartSession(c, 304, 50);
                var player = (CreativeWorkPlayer)PlayersTests.CreatePlayer(c, session);
                player.Start();
                int finished = 0;
                player.OnLearningFinished += (s, e) => finished++;
                session.SetState(61, Encoding.UTF8.GetBytes(Rating));
                c.Services.GetService<IStudySessionLoader>().SaveSession(session);
                byte[] document = File.ReadAllBytes(Path.Combine(c.ApplicationBasePath, "..", "creative-work.xml"));
                // нормоконтроль за проверкой лицензии Aspose.Words (как в CheckRequirementsTests)
                FieldInfo licence = typeof(TDocProvider).GetField("_licenseLoaded", BindingFlags.NonPublic | BindingFlags.Static);
                licence.SetValue(null, true);
                try
                {
                    player.ProcessDocument(document, "work.doc");
                }
                finally
                {
                    licence.SetValue(null, false);
                }
                DataRow work = c.Services.GetService<IDbManager>()["dbProgressDoc"].ExecuteTable("select * from CreativeWork").Rows.Cast<DataRow>().Single();
                IStudySession saved = c.Services.GetService<IStudySessionLoader>().GetStudySession(session.StudySessionID);
                return new[]
                {
                    work["Theme"] + " " + work["TermTopicID"] + " " + work["WorkTemplateID"] + " " + work["WorkFileName"] + " " + work["MarkKindID"],
                    Encoding.UTF8.GetString((byte[])work["Report"]).TrimEnd().EndsWith("Творческая работа допускается к аттестации").ToString(),
                    (new Guid(saved.GetState(101)) == (Guid)work["CreativeWorkID"]) + " " + Regex.Match(Encoding.UTF8.GetString(saved.GetState(61)), "<review mark=\"\\d+\"").Value,
                    finished.ToString(),
                };
            });
            Assert.Equal(new[] { "Анализ затрат предприятия 7 5 work.doc 10", "True", "True <review mark=\"2\"", "1" }, result);
        }

        #region Помощники (выполняются в домене сайта)

        /// <summary>Самооценка, как ее хранит страница работы (слот 61): без нарушений, 4.5 и 4 балла с пояснениями</summary>
        private const string Rating = "{\"delicts\":[0],\"professionalism\":\"Тема раскрыта\",\"professionalismMark\":4.5," +
            "\"communication\":\"Изложено ясно\",\"communicationMark\":4,\"goodAdvice\":\"Больше примеров\"}";

        /// <summary>
        /// Начатая сессия занятия с продуктом tpid, как ее открывает страница прохождения; контекст запроса страницы с
        /// сессией ASP.NET без признака учащегося.
        /// </summary>
        private static IStudySession StartSession(TController c, int personalLessonID, int tpid)
        {
            var context = new HttpContext(new HttpRequest("LearningProduct.aspx", "http://localhost/LearningProduct.aspx", ""), new HttpResponse(TextWriter.Null));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            TKeyManager.Initialize(LicProfile.StudyContractID);
            IStudySession session = LearningCommonTests.NewSession(c, personalLessonID);
            ((NorlavexBELRONOResult.StudySessionRow)session).TPID = tpid;
            c.Services.GetService<IStudySessionLoader>().SaveSession(session);
            return c.Services.GetService<IStudySessionLoader>().GetStudySession(session.StudySessionID);
        }

        /// <summary>
        /// Распакованный продукт (dsStorage.xml) с узлами, которые добавляет nodes.
        /// </summary>
        private static string WriteProduct(TController c, string name, Action<NorlavexScormData> nodes)
        {
            string folder = Path.Combine(c.ApplicationBasePath, "..", "products", name);
            Directory.CreateDirectory(folder);
            var ds = new NorlavexScormData();
            ds.Merge(new NorlavexAdditionalFiles());
            ds.Merge(new NorlavexManyFromMany());
            ds.Merge(new NorlavexText());
            nodes(ds);
            ds.WriteXml(Path.Combine(folder, "dsStorage.xml"));
            return folder;
        }

        private static NorlavexScormData.NodeRow AddNode(NorlavexScormData ds, string type, NorlavexScormData.NodeRow parent, string caption)
        {
            var node = ds.Node.AddNodeRow(Guid.NewGuid().ToString(), ds.NodeType.FindOrAddNew(type), parent, 1, caption, ds.Node.Count, 0);
            return node;
        }

        #endregion
    }
}
