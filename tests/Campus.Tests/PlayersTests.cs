using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Controls.CompareSounds.Common;
using Campus.Learning.Controls.CompareSounds.Common.FFT;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.Web.Controls.LearningProduct;
using Campus.Utils.Core;
using Campus.Utils.Core.Reports;
using Campus.VoiceRecognition.Common;
using Campus.VoiceRecognition.Common.Data;
using Mono.Data.Sqlite;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Профиль LIC с web.config, в котором плееры учебных работ, их элементы, отрисовщики результата и конвейеры
    /// назначены подвидам занятий (как на сайте), и контроллер в домене сайта.
    /// </summary>
    public class PlayersFixture : IDisposable
    {
        public readonly LicProfile Profile;
        public readonly ControllerHost Host;

        public PlayersFixture()
        {
            Profile = new LicProfile(@"
  <LearningProductPlayerFactory>
    <add key='137' value='Campus.Learning.Review.ReviewPlayer Campus.Learning.Review' />
    <add key='160,1' value='Campus.Learning.SpokenReport.SpokenReportPlayer Campus.Learning.SpokenReport' />
    <add key='170' value='Campus.Learning.WorkBook.TWorkBookPlayer Campus.Learning.WorkBook' />
    <add key='180' value='Campus.Learning.MultipleProduct.MultipleProductPlayer Campus.Learning.MultipleProduct' />
    <add key='190' value='Campus.Learning.Practic.StartPracticPlayer Campus.Learning.Practic' />
    <add key='127' value='Campus.Learning.Summary.TSummaryPlayer Campus.Learning.Summary' />
  </LearningProductPlayerFactory>
  <LearningProductPlayerControls>
    <add key='137' value='Campus.Learning.Review.ReviewControl Campus.Learning.Review' />
    <add key='160,1' value='Campus.Learning.SpokenReport.SpokenReportControl Campus.Learning.SpokenReport' />
    <add key='170' value='Campus.Learning.WorkBook.ccWorkBook Campus.Learning.WorkBook' />
    <add key='180' value='Campus.Learning.MultipleProduct.ccMultipleProductPlayer Campus.Learning.MultipleProduct' />
    <add key='190' value='Campus.Learning.Practic.ccStartPracticPlayer Campus.Learning.Practic' />
  </LearningProductPlayerControls>
  <SessionResultRenderer>
    <add key='1' value='Campus.Learning.Review.ReviewResultRenderer Campus.Learning.Review' />
    <add key='2,3' value='Campus.Learning.SpokenReport.SpokenReportResultRendered Campus.Learning.SpokenReport' />
    <add key='4' value='Campus.Learning.WorkBook.WorkBookResultRenderer Campus.Learning.WorkBook' />
  </SessionResultRenderer>
  <PipeLineSection>
    <ProductLoader Version='1'>
      <TPKindID>1</TPKindID>
      <command>
        <ClassName>Campus.Learning.Review.EmptyLoader</ClassName>
        <AssemblyName>Campus.Learning.Review</AssemblyName>
        <InitializeString></InitializeString>
      </command>
    </ProductLoader>
    <ProductLoader Version='1'>
      <TPKindID>2</TPKindID>
      <command>
        <ClassName>Campus.Learning.Summary.SummaryLoader</ClassName>
        <AssemblyName>Campus.Learning.Summary</AssemblyName>
        <InitializeString>EmptyLoader</InitializeString>
      </command>
    </ProductLoader>
    <ProductLoader Version='1'>
      <TPKindID>3</TPKindID>
      <command>
        <ClassName>Campus.Learning.Review.EmptyLoader</ClassName>
        <AssemblyName>Campus.Learning.Review</AssemblyName>
        <InitializeString></InitializeString>
      </command>
    </ProductLoader>
  </PipeLineSection>
  <system.web>
    <machineKey validationKey='6A1F0C3B9E2D4F5A8B7C6D5E4F3A2B1C0D9E8F7A6B5C4D3E2F1A0B9C8D7E6F5A' decryptionKey='0F1E2D3C4B5A69788796A5B4C3D2E1F00F1E2D3C4B5A6978' validation='SHA1' />
  </system.web>");
            // секции, которых нет в web.config профиля: элементы плееров, конвейеры; настройки рецензирования
            string config = File.ReadAllText(Profile.ConfigFile)
                .Replace("</configSections>",
                    "  <section name='LearningProductPlayerControls' type='System.Configuration.DictionarySectionHandler' />\n" +
                    "    <section name='PipeLineSection' type='Campus.Catalog.Converter.Common.PipeLine.TPipeLineConfigSectionHandler, Campus.Catalog.Converter.Common' />\n  </configSections>")
                .Replace("</GlobalSettings>", "  <add key='ReviewEtalonDelictLessonSubKinds' value='137,150' />\n    <add key='TrimPages' value='false' />\n    <add key='MaxDeleteChildSessionCount' value='2' />\n    <add key='TrimExceptTPKindIDs' value='' />\n  </GlobalSettings>");
            File.WriteAllText(Profile.ConfigFile, config);

            string db = Path.Combine(Profile.AppData, "SYDALOR", "LIC", LicProfile.ContractNumber, "dbProgressRegister.mdb");
            using (var connection = new SqliteConnection("Data Source=" + db))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "players.sql"));
                    command.ExecuteNonQuery();
                }
            }
            Host = Profile.StartHost();
        }

        public void Dispose()
        {
            try { AppDomain.Unload(Host.Domain); } catch (AppDomainUnloadedException) { } // домен приложения ASP.NET мог уже выгрузиться
            Profile.Dispose();
        }
    }

    /// <summary>
    /// Плееры учебных работ (021-023, 027, 028, 033), сравнение звуков (016) и ссылки на сервер отчетов (034) в контроллере сайта. Тесты с контроллером на
    /// профиле LIC идут по очереди (одна коллекция): профиль контроллер находит по переменной APPDATA процесса.
    /// </summary>
    [Collection("LIC profile")]
    public class PlayersTests : IClassFixture<PlayersFixture>
    {
        private readonly ControllerHost host;

        public PlayersTests(PlayersFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void ReviewPlayerRunsTheSessionAndClearsTheChosenWorksOnFinish()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = LearningCommonTests.StartSession(c, 201);
                ILearningProductPlayer player = CreatePlayer(c, session);
                int finished = 0;
                player.OnLearningFinished += (s, e) => finished++;
                player.Start();
                session.SetState(1, Encoding.UTF8.GetBytes("{\"delicts\":[0]}"));
                session.SetState(101, Guid.NewGuid().ToByteArray());
                session.SetState(102, Guid.NewGuid().ToByteArray());
                IStudySessionLoader loader = c.Services.GetService<IStudySessionLoader>();
                string started = (int)loader.GetStudySession(session.StudySessionID).StudySessionStatus + " " + session.GetState(102).Length;
                player.Finish();
                return new[] { player.GetType().FullName, started, session.ProcComplete + " " + session.GetState(1).Length + " " + session.GetState(101).Length + " " + finished };
            });
            Assert.Equal(new[] { "Campus.Learning.Review.ReviewPlayer", "2 16", "100 15 0 1" }, result);
        }

        [Fact]
        public void ReviewHandlerStoresTheRatingOfAWork()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = LearningCommonTests.StartSession(c, 201);
                string query = "session_id=" + session.StudySessionID + "&action=update&pos=2";
                int status = Handle(new Campus.Learning.Review.ReviewHandler(), c, query,
                    "delicts=0&professionalism=" + HttpUtility.UrlEncode("Тема раскрыта") + "&professionalismMark=4.5&communication=" + HttpUtility.UrlEncode("Изложено ясно") + "&communicationMark=4&goodAdvice=" + HttpUtility.UrlEncode("Больше примеров"));
                int wrong = Handle(new Campus.Learning.Review.ReviewHandler(), c, "session_id=" + session.StudySessionID + "&action=update&pos=9", "");
                int unknown = Handle(new Campus.Learning.Review.ReviewHandler(), c, "session_id=" + Guid.NewGuid() + "&action=update&pos=1", "");

                Dictionary<string, object> rating = ReadJson(c.Services.GetService<IStudySessionLoader>().GetStudySession(session.StudySessionID).GetState(2));
                return new[] { status + " " + wrong + " " + unknown, string.Join("|", rating.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value)) };
            });
            Assert.Equal(new[] { "200 403 403", "communication=Изложено ясно|communicationMark=4|delicts=0|goodAdvice=Больше примеров|professionalism=Тема раскрыта|professionalismMark=4.5|total=|userDelicts=" }, result);
        }

        [Fact]
        public void ReviewResultRendererAndEmptyLoaderComeFromTheConfig()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                IStudySession session = LearningCommonTests.NewSession(c, 201);
                ISessionResultRenderer renderer = CreateRenderer(c, CreatePlayer(c, session));
                var loader = (TTrainingProductLoader)c.Services.GetService<IDataLoadersManager>()[c.dsProgressRegister.TrainingProduct];
                var product = (ITrainingProduct)loader.GetItem(10);
                string path = Path.Combine(ProductTemp(c), "10");
                object content = c.Services.GetService<IAbstractFactory>().GetProductLoader(product.TPKindID)
                    .GetProduct(product, null, new Dictionary<string, object> { { "Prefix", "internal" }, { "ProductResultPath", path } });
                return new[] { renderer.GetType().Name, renderer.GetMarkText(session).Substring(0, 30), string.Join(",", renderer.GetEtalonDelictLessonSubKinds()), (content as string) == path ? "path" : "other" };
            });
            Assert.Equal(new[] { "ReviewResultRenderer", "Работа использована при провед", "137,150", "path" }, result);
        }

        [Fact]
        public void SpokenReportPlayerAndControlWorkOverTheSession()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = LearningCommonTests.StartSession(c, 202);
                ILearningProductPlayer player = CreatePlayer(c, session);
                player.Start();

                // элемент, как его создает LearningProductPresenter: тип из LearningProductPlayerControls, конструктор (контроллер)
                var control = (ccBaseLearningPlayerControl)Activator.CreateInstance(ControlType(c, session), c);
                control.player = player;
                var html = new StringWriter();
                control.RenderControl(new HtmlTextWriter(html));

                // оценка работы из обработчика: поле data - рейтинг в JSON
                int status = Handle(new Campus.Learning.SpokenReport.SpokenReportHandler(), c, "session_id=" + session.StudySessionID + "&action=update&pos=1",
                    "data=" + HttpUtility.UrlEncode("{\"delicts\":[],\"criteria\":[{\"name\":\"content\",\"mark\":4.5,\"textValue\":\"полно\"}]}"));
                string stored = Encoding.UTF8.GetString(session.GetState(1));
                session.SetState(101, Guid.NewGuid().ToByteArray());
                player.Finish();
                ISessionResultRenderer renderer = CreateRenderer(c, player, 3);
                return new[] { player.GetType().Name + " " + (int)session.StudySessionStatus, html.ToString().Contains("<div id=\"spokenReport\"></div>") ? "div" : html.ToString(),
                    status + " " + stored, session.ProcComplete + " " + session.GetState(101).Length + " " + session.GetState(1).Length, renderer.GetMarkText(session).Substring(0, 28) };
            });
            Assert.Equal(new[] { "SpokenReportPlayer 2", "div", "200 {\"criteria\":[{\"mark\":4.5,\"name\":\"content\",\"textValue\":\"полно\"}],\"delicts\":[0]}", "100 0 83", "Вы справились с заданием.<br" }, result);
        }

        [Fact]
        public void WorkBookPlayerListsAndServesTheProductDocuments()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                // договор загружается при входе учащегося (страница входа)
                ((IStudyContractLoader)c.Services.GetService<IDataLoadersManager>()[c.dsProgressRegister.StudyContract]).FindStudyContracts(LicProfile.ContractNumber, "", "");
                IStudySession session = LearningCommonTests.StartSession(c, 203);
                // распакованный продукт "рабочий учебник", как его описывает конвертер бинарных продуктов (012 TCreateXmlDescription)
                string content = Path.Combine(ProductTemp(c), "wb" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(content);
                var storage = new NorlavexScormData();
                storage.Merge(new NorlavexAdditionalFiles());
                var node = storage.Node.AddNodeRow(Guid.NewGuid().ToString(), storage.NodeType.FindOrAddNew("Бинарные данные"), null, 1, "Рабочий учебник по алгебре", 0, 0);
                DataRow file = storage.Tables["AdditionalFile"].NewRow();
                file["NodeID"] = node.NodeID;
                file["FileName"] = "algebra.pdf";
                storage.Tables["AdditionalFile"].Rows.Add(file);
                storage.WriteXml(Path.Combine(content, "dsStorage.xml"));
                File.WriteAllText(Path.Combine(content, "algebra.pdf"), "%PDF-1.4 учебник");
                session.TrainingProduct.Content = content;

                var player = (Campus.Learning.WorkBook.TWorkBookPlayer)CreatePlayer(c, session);
                player.Start();
                var served = (TWebResource)player.GetAdditionalData("algebra.pdf");
                string html = RenderPage(c, player, ControlType(c, session));
                player.Finish();
                return new[]
                {
                    (int)session.StudySessionStatus + " " + string.Join(",", player.GetData().Documents.Select(d => d.Caption + ":" + d.FileName)),
                    served.FileName + " " + Encoding.UTF8.GetString(served.Content),
                    (html.Contains("data-fileName='algebra.pdf' href='getblob.aspx?sessionid=" + session.StudySessionID + "&id=algebra.pdf'") ? "link" : html)
                        + " " + (html.Contains("var pass=decodeURI(") && html.Contains("tpFileName='10.zip'") ? "pass" : "") + " " + (html.Contains("workBook.css") ? "css" : ""),
                    session.ProcComplete + " " + CreateRenderer(c, player, 4).GetMarkText(session)
                };
            });
            Assert.Equal(new[] { "2 Рабочий учебник по алгебре:algebra.pdf", "algebra.pdf %PDF-1.4 учебник", "link pass css", "100 Рабочий учебник выдан" }, result);
        }

        [Fact]
        public void MultipleProductOffersToContinueOrChangeTheChosenLessonType()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession parent = LearningCommonTests.StartSession(c, 204);
                var player = (Campus.Learning.MultipleProduct.MultipleProductPlayer)CreatePlayer(c, parent);
                player.Start();
                // выбор типа занятия (btSelect_Click) и дочерняя сессия выбранного занятия (LearningProductPresenter)
                Func<IStudySession> choose = () =>
                {
                    player.SetSelectedProduct("10_1_205_170");
                    IStudySession started = LearningCommonTests.StartSession(c, 205);
                    started.StudySessionStatus = EStudySessionStatus.Started;
                    c.Services.GetService<IStudySessionLoader>().SaveSession(started);
                    player.SaveDoublePlayerMap(parent.StudySessionID, started.StudySessionID);
                    return started;
                };
                IStudySession dropped = choose();

                Type control = ControlType(c, parent);
                string first = RenderPage(c, player, control);
                // «Вернуться к выбору типа»: дочерняя сессия удаляется, страница снова предлагает типы занятия
                string button = System.Text.RegularExpressions.Regex.Match(first, "name=\"([^\"]*btDeleteChildSession)\"").Groups[1].Value;
                RenderPage(c, player, control, "__EVENTTARGET=" + HttpUtility.UrlEncode(button) + "&__EVENTARGUMENT=");
                string back = RenderPage(c, player, control);
                bool deleted = c.Services.GetService<IStudySessionLoader>().GetStudySession(dropped.StudySessionID) == null;
                IStudySession child = choose();
                player.IncreaseAttemptCount();
                string exhausted = RenderPage(c, player, control);
                // дочернее занятие пройдено
                child.StudySessionStatus = EStudySessionStatus.Finished;
                child.EndTime = DateTime.Now;
                c.Services.GetService<IStudySessionLoader>().SaveSession(child);
                string done = RenderPage(c, player, control);
                Func<string, string, string> has = (html, text) => html.Contains(text) ? "+" : "-";
                return new[]
                {
                    (int)parent.StudySessionStatus + " " + player.GetSelectedFromMultiple_Params() + " " + player.GetAttemptCount(),
                    has(first, "Выбранный ранее тип занятия:") + has(first, "Работа с рабочим учебником") + has(first, "LearningProduct.aspx?sessionID=" + dropped.StudySessionID) + has(first, "Изменить тип можно еще 2 раз."),
                    has(back, "Выберите тип занятия:") + has(back, "btSelect") + " " + deleted,
                    has(exhausted, "Вы исчерпали лимит смены типов занятий.") + has(exhausted, "disabled"),
                    has(done, "LearningResult.aspx?sessionid=" + child.StudySessionID)
                };
            });
            Assert.Equal(new[] { "2 10_1_205_170 2", "++++", "++ True", "++", "+" }, result);
        }

        [Fact]
        public void StartPracticPlayerRunsWithoutMenuOrTimeLimit()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = LearningCommonTests.StartSession(c, 206);
                // распакованный продукт практики: профиль, темы (узлы профиля) и задания тем
                string content = Path.Combine(ProductTemp(c), "pr" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(content);
                string profile = Guid.NewGuid().ToString(), theme = Guid.NewGuid().ToString();
                File.WriteAllText(Path.Combine(content, "dsStorage.xml"), "<NorlavexScormData><Node><NodeID>" + profile + "</NodeID><Caption>Профиль</Caption></Node>" +
                    "<Node><NodeID>" + theme + "</NodeID><ParentNodeID>" + profile + "</ParentNodeID><Caption>Тема 1</Caption></Node>" +
                    "<Profile><NodeID>" + profile + "</NodeID></Profile><Task><TaskID>" + Guid.NewGuid() + "</TaskID><NodeID>" + theme + "</NodeID><TaskText>Описать предприятие</TaskText></Task></NorlavexScormData>");
                session.TrainingProduct.Content = content;

                var player = (Campus.Learning.Practic.StartPracticPlayer)CreatePlayer(c, session);
                int finished = 0;
                player.OnLearningFinished += (s, e) => finished++;
                player.Start();
                string started = (int)session.StudySessionStatus + " " + (DateTime.Now - session.StartTime < TimeSpan.FromMinutes(1));
                // профиль, его темы и задания тем - как их разбирает GenerateTaskImage
                DataRow task = player.dsStorage.Tables["Task"].Select("NodeID = '" + theme + "'").Single();
                string read = player.dsStorage.Tables["Profile"].Rows.Count + " " + player.dsStorage.Node.Select("ParentNodeID = '" + profile + "'").Length + " " + task["TaskText"];
                player.Finish();
                return new[] { started, read, player.GetMenuData().Length + " " + player.GetRemainingTime() + " " + (player.GetAdditionalData("x") == null), session.ProcComplete + " " + finished };
            });
            Assert.Equal(new[] { "2 True", "1 1 Описать предприятие", "0 -1 True", "100 1" }, result);
        }

        [Fact]
        public void SummaryPlayerKeepsTheDocumentAndGivesTheTemplate()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = LearningCommonTests.StartSession(c, 207);
                var player = (Campus.Learning.Summary.TSummaryPlayer)CreatePlayer(c, session);
                player.Start();
                bool before = player.HasDoc();
                player.SaveDoc(Encoding.UTF8.GetBytes("конспект"));
                var template = (TWebResource)player.GetAdditionalData("template");
                string text = Encoding.UTF8.GetString(template.Content);
                // материал в распакованном продукте (ссылка элемента - getblob.aspx?id=<FileName>) и файл рядом с его папкой
                string content = Path.Combine(ProductTemp(c), "sm" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(content);
                File.WriteAllText(Path.Combine(content, "lecture.pdf"), "учебник");
                File.WriteAllText(Path.Combine(ProductTemp(c), "outside.pdf"), "чужой");
                session.TrainingProduct.Content = content;
                var material = (TWebResource)player.GetAdditionalData("lecture.pdf");
                return new[]
                {
                    player.GetType().Name + " " + (int)session.StudySessionStatus,
                    before + " " + player.HasDoc() + " " + Encoding.UTF8.GetString(c.Services.GetService<IStudySessionLoader>().GetState(session.StudySessionID, 1)),
                    template.FileName + " " + (text.Contains("w:wordDocument") && text.Contains("Основные данные о работе") && text.Contains("Фамилия студента")),
                    material.FileName + " " + Encoding.UTF8.GetString(material.Content) + " " + (player.GetAdditionalData("../outside.pdf") == null) + " " + (player.GetAdditionalData("missing.pdf") == null)
                };
            });
            Assert.Equal(new[] { "TSummaryPlayer 2", "False True конспект", "Шаблон_штудирования.doc True", "lecture.pdf учебник True True" }, result);
        }

        [Fact]
        public void SummaryLoaderPreloadsTheModuleMaterials()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                // материал модуля, распакованный предыдущими командами конвейера (здесь EmptyLoader отдает эту папку)
                string unpacked = Path.Combine(ProductTemp(c), "m" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(unpacked, "images"));
                File.WriteAllText(Path.Combine(unpacked, "lesson.doc"), "учебник");
                File.WriteAllText(Path.Combine(unpacked, "dsStorage.xml"), "<NorlavexScormData />");
                File.WriteAllText(Path.Combine(unpacked, "images", "p1.png"), "png");
                string summary = Path.Combine(ProductTemp(c), "Summary", "30");
                if (Directory.Exists(summary))
                    Directory.Delete(summary, true);

                var loaders = c.Services.GetService<IDataLoadersManager>();
                var product = (ITrainingProduct)loaders[c.dsProgressRegister.TrainingProduct].GetItem<DataRow>(20);
                var lesson = (IPersonalLesson)loaders[c.dsProgressRegister.PersonalLesson].GetItem<DataRow>(207);
                object content = c.Services.GetService<IAbstractFactory>().GetProductLoader(product.TPKindID).GetProduct(product, null,
                    new Dictionary<string, object> { { "Prefix", "internal" }, { "ProductResultPath", unpacked }, { "personalLesson", lesson } });
                return new[]
                {
                    content == null ? "null" : content.ToString(),
                    string.Join(",", Directory.GetFiles(summary, "*", SearchOption.AllDirectories).Select(f => f.Substring(summary.Length + 1).Replace('\\', '/')).OrderBy(f => f)),
                    Directory.Exists(unpacked).ToString()
                };
            });
            Assert.Equal(new[] { "null", "images/p1.png,lesson.doc", "False" }, result);
        }

        [Fact]
        public void ReportLinkCarriesTheParametersPackedWithTheMachineKey()
        {
            string[] result = host.Run(h =>
            {
                var rsp = new ReportsQueryStringParameters { ReportFilename = "DirectToPractic.rpt", ConnectionString = "Data Source=srv;Initial Catalog=dbReports;User ID=u;Password=p" };
                rsp.AddParameter("StudyContractID", LicProfile.StudyContractID);
                string url = HttpHelper.GetReportRedirectDownloadReportUrl(rsp, "http://reports.example");
                string prefix = "http://reports.example/Report/DownLoadReport?data=";
                var packed = JsonToDictionary(HttpHelper.Decode(HttpUtility.UrlDecode(url.Substring(prefix.Length))));
                var sent = (Newtonsoft.Json.Linq.JObject)packed["rsp"];

                // ссылка на ИУП, как ее строит IUPChecker (032): параметры в одном зашифрованном параметре data
                var qstr = new EncryptedQueryString();
                qstr.Add("StudyContractID", LicProfile.StudyContractID);
                qstr.Add("Mode", "0");
                string iup = "http://iup.example/Plan.aspx" + qstr;
                string data = iup.Substring(iup.IndexOf("?data=") + 6);
                return new[] { url.StartsWith(prefix) + " " + sent["ReportFilename"] + " " + sent["_parameters"]["StudyContractID"], HttpHelper.DecodeMvcUrlParamter(data) };
            });
            Assert.Equal(new[] { "True DirectToPractic.rpt 1001", "StudyContractID=1001&Mode=0" }, result);
        }

        [Fact]
        public void SoundsAreComparedByTheirSpectralCards()
        {
            // спектральные карты, как их строит визуализатор спектра плеера звуков (016): кадр 256 отсчетов, 8 кГц
            Func<double[], double[,]> card = tones => TFFTHelper.ProcessFFT(new TSoundData { sampleData = Sound(tones), waveFormat = new WaveFormat { SampleRate = 8000 } }, 256, 100).ReData;
            var comparer = new FFTComparer();
            double same = comparer.Compare(card(new[] { 1800.0, 2600.0 }), card(new[] { 1800.0, 2600.0 }));
            double other = comparer.Compare(card(new[] { 1000.0, 2600.0 }), card(new[] { 3800.0, 2000.0 }));
            Assert.Equal(1.0, same, 6);
            Assert.True(other < 0.8, other.ToString());
        }

        [Fact]
        public void SpokenAnswerFragmentsAreRecognizedCountedAndKept()
        {
            // фрагменты ответа, как их создает ucSplitSound (030) по найденным паузам; распознаватель - заданный ответ службы
            var recognizer = new AnswerRecognizer();
            var sentences = new Campus.Learning.VoiceRecognition.ActiveX.Common.SentencesContainer();
            int changes = 0;
            sentences.onListChangedSync += (s, e) => changes++;
            sentences.Add(new Campus.Learning.VoiceRecognition.ActiveX.Common.Sentence(recognizer, Wav(1.5, 440)));
            sentences.Insert(0, new Campus.Learning.VoiceRecognition.ActiveX.Common.Sentence(recognizer, Wav(2, 0)));
            DateTime limit = DateTime.Now.AddSeconds(20);
            while (sentences.Any(x => x.State == Campus.Learning.VoiceRecognition.ActiveX.Common.ESentenceState.Filled || x.State == Campus.Learning.VoiceRecognition.ActiveX.Common.ESentenceState.Recognizing) && DateTime.Now < limit)
                System.Threading.Thread.Sleep(20);

            // список сохраняется в файл и читается обратно (ucSplitSound.FileName)
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            var stored = new MemoryStream();
            formatter.Serialize(stored, sentences);
            stored.Position = 0;
            var restored = (Campus.Learning.VoiceRecognition.ActiveX.Common.SentencesContainer)formatter.Deserialize(stored);
            foreach (var sentence in restored)
            {
                sentence.recognizer = recognizer;
                sentence.InitislizeReader();
            }
            Func<Campus.Learning.VoiceRecognition.ActiveX.Common.SentencesContainer, string> describe = list =>
                string.Join("|", list.Select(x => x.OrderNumber + " " + x.StateName + " " + x.RecognizedText));
            Assert.Equal("2 Can't recognize text. |1 Recognized добрый день", describe(sentences));
            Assert.Equal(3.5, sentences.GetSumTime().TotalSeconds, 2);
            Assert.True(changes >= 2);
            Assert.Equal(describe(sentences), describe(restored));
            Assert.Equal(3.5, restored.GetSumTime().TotalSeconds, 2);
        }

        /// <summary>
        /// Ответ службы распознавания: тон - "добрый день", тишина - не распознано.
        /// </summary>
        private class AnswerRecognizer : Campus.Learning.VoiceRecognition.ActiveX.Common.ISentenceRecognizer
        {
            public NAudio.Wave.WaveFormat audioFormat { get; set; }

            public Campus.Learning.VoiceRecognition.ActiveX.Common.TRecognizeResult Recognize(byte[] wavData)
            {
                bool silent = wavData.Skip(44).All(b => b == 0);
                return new Campus.Learning.VoiceRecognition.ActiveX.Common.TRecognizeResult
                {
                    status = silent ? Campus.Learning.VoiceRecognition.ActiveX.Common.ERecognizeStatus.NonRecognized : Campus.Learning.VoiceRecognition.ActiveX.Common.ERecognizeStatus.Recognized,
                    hypotheses = silent ? new List<Campus.Learning.VoiceRecognition.ActiveX.Common.THypothese>()
                        : new List<Campus.Learning.VoiceRecognition.ActiveX.Common.THypothese> { new Campus.Learning.VoiceRecognition.ActiveX.Common.THypothese { confidence = 0.9, utterance = "добрый день" } }
                };
            }
        }

        /// <summary>
        /// WAV 8 кГц, 16 бит, моно заданной длительности: тон частоты freq (0 - тишина), как пишет его TSplitSound.
        /// </summary>
        private static byte[] Wav(double seconds, double freq)
        {
            var stream = new MemoryStream();
            using (var writer = new NAudio.Wave.WaveFileWriter(new NAudio.Utils.IgnoreDisposeStream(stream), new NAudio.Wave.WaveFormat(8000, 16, 1)))
            {
                for (int i = 0; i < (int)(seconds * 8000); i++)
                    writer.WriteSample(freq == 0 ? 0f : (float)(0.5 * Math.Sin(2 * Math.PI * freq * i / 8000)));
            }
            return stream.ToArray();
        }

        /// <summary>
        /// Секунда звука 8 кГц: сумма тонов, первая половина - первый тон, вторая - все.
        /// </summary>
        private static short[] Sound(double[] tones)
        {
            var samples = new short[8000];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = (short)(tones.Take(i < 4000 ? 1 : tones.Length).Sum(f => 6000 * Math.Sin(2 * Math.PI * f * i / 8000)));
            return samples;
        }

        /// <summary>Папка пакетов продуктов, как ее находит программа: %TEMP%\TempDirectoryName (у тестов - в профиле).</summary>
        private static string ProductTemp(TController c)
        {
            return Path.Combine(Path.GetTempPath(), c.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "TempDirectoryName"));
        }

        /// <summary>
        /// Плеер сессии, как его создает TAbstractFactory.LoadLearningProductPlayer: тип, зарегистрированный по
        /// LearningProductPlayerFactory (поиск "ПодвидЗанятия_ВидПродукта", "ПодвидЗанятия", "0"), конструктор
        /// (IStudySession, IController). Контроллер LIC всегда работает в режиме LIC, где фабрика отдает плеер SCORM,
        /// поэтому тип берется тем же поиском фабрики, что вне этого режима.
        /// </summary>
        internal static ILearningProductPlayer CreatePlayer(TController c, IStudySession session)
        {
            var factory = (TAbstractFactory)c.Services.GetService<IAbstractFactory>();
            var type = (Type)typeof(TAbstractFactory).GetMethod("FindLearningProductPlayerType", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(factory, new object[] { session });
            return (ILearningProductPlayer)Activator.CreateInstance(type, new object[] { session, c });
        }

        /// <summary>
        /// Отрисовщик результата, как его создает TAbstractFactory.GetSessionResultRenderer: тип по виду продукта из
        /// SessionResultRenderer, конструктор (плеер).
        /// </summary>
        internal static ISessionResultRenderer CreateRenderer(TController c, ILearningProductPlayer player, int tpKindID = 1)
        {
            Hashtable section = c.Services.GetService<IConfigSettings>().GetSectionValues("SessionResultRenderer");
            string key = section.Keys.Cast<string>().Single(k => k.Split(',').Contains(tpKindID.ToString()));
            return (ISessionResultRenderer)Activator.CreateInstance(TTypeLoader.LoadType((string)section[key]), player);
        }

        /// <summary>
        /// Тип элемента плеера, как его ищет TSessionData.GetProductPlayerType (032): "ПодвидЗанятия,ВидПродукта", "ПодвидЗанятия", "0".
        /// </summary>
        internal static Type ControlType(TController c, IStudySession session)
        {
            Hashtable section = c.Services.GetService<IConfigSettings>().GetSectionValues("LearningProductPlayerControls");
            string key = new[] { session.PersonalLesson.LessonSubkindID + "," + session.TrainingProduct.TPKindID, session.PersonalLesson.LessonSubkindID.ToString(), "0" }
                .First(k => section[k] != null);
            return TTypeLoader.LoadType((string)section[key]);
        }

        /// <summary>
        /// Страница прохождения занятия (LearningProduct.aspx): элемент плеера создается по типу из конфигурации с
        /// конструктором (контроллер), размещается в форме страницы, затем получает плеер. Возвращает HTML страницы.
        /// form - тело запроса POST (null - GET), contentType - его тип (null - поля формы); ASP.NET-сессия текущего запроса
        /// остается у страницы.
        /// </summary>
        internal static string RenderPage(TController c, ILearningProductPlayer player, Type controlType, string form = null, string contentType = null)
        {
            var output = new StringWriter();
            var context = new HttpContext(new FormRequest("LearningProduct.aspx", "sessionid=" + player.StudySession.StudySessionID, form, output, contentType));
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
                SessionStateUtility.AddHttpSessionStateToContext(context, SessionStateUtility.GetHttpSessionStateFromContext(HttpContext.Current));
            HttpContext.Current = context;
            try
            {
                context.Application["Controller"] = c;
                new PlayerPage { Controller = c, Player = player, ControlType = controlType, AppRelativeVirtualPath = "~/LearningProduct.aspx",
                    EnableEventValidation = false }.ProcessRequest(context); // как в web.config сайтов (pages enableEventValidation)
                context.Response.Flush();
                return output.ToString();
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        private class PlayerPage : Page
        {
            public TController Controller;
            public ILearningProductPlayer Player;
            public Type ControlType;
            private System.Web.UI.HtmlControls.HtmlForm form;

            protected override void FrameworkInitialize()
            {
                base.FrameworkInitialize();
                Controls.Add(new System.Web.UI.HtmlControls.HtmlHead());
                form = new System.Web.UI.HtmlControls.HtmlForm { ID = "form1" };
                Controls.Add(form);
                form.Controls.Add(new ScriptManager { EnablePartialRendering = false }); // как у страницы сайта примера
            }

            protected override void OnLoad(EventArgs e)
            {
                base.OnLoad(e);
                var control = (ccBaseLearningPlayerControl)Activator.CreateInstance(ControlType, Controller);
                form.Controls.Add(control);
                control.player = Player;
            }
        }

        /// <summary>
        /// Запрос POST к обработчику сайта (web.config httpHandlers) с ASP.NET-сессией пользователя;
        /// Application["Controller"] задан, как в Global.asax. Возвращает код ответа.
        /// </summary>
        internal static int Handle(IHttpHandler handler, TController c, string query, string form)
        {
            var request = new FormRequest("handler.ashx", query, form, new StringWriter());
            var context = new HttpContext(request);
            HttpContext.Current = context;
            try
            {
                context.Application["Controller"] = c;
                SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", UserSession,
                    new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                handler.ProcessRequest(context);
                return context.Response.StatusCode;
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        private static readonly SessionStateItemCollection UserSession = new SessionStateItemCollection();

        private static Dictionary<string, object> ReadJson(byte[] json)
        {
            return JsonToDictionary(Encoding.UTF8.GetString(json));
        }

        private static Dictionary<string, object> JsonToDictionary(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(json)
                .ToDictionary(p => p.Key, p => p.Value is Newtonsoft.Json.Linq.JArray ? string.Join(",", (Newtonsoft.Json.Linq.JArray)p.Value) : p.Value);
        }

        /// <summary>
        /// Запрос POST с телом формы (application/x-www-form-urlencoded или contentType; тело - в Latin-1, байт на знак).
        /// </summary>
        private class FormRequest : SimpleWorkerRequest
        {
            private readonly byte[] body;
            private readonly string contentType;

            public FormRequest(string page, string query, string form, TextWriter output, string contentType = null)
                : base(page, query, output)
            {
                body = form == null ? null : contentType == null ? Encoding.UTF8.GetBytes(form) : Encoding.GetEncoding(28591).GetBytes(form);
                this.contentType = contentType ?? "application/x-www-form-urlencoded; charset=utf-8";
            }

            public override string GetHttpVerbName()
            {
                return body == null ? "GET" : "POST";
            }

            public override string GetKnownRequestHeader(int index)
            {
                if (body == null)
                    return base.GetKnownRequestHeader(index);
                if (index == HeaderContentType)
                    return contentType;
                if (index == HeaderContentLength)
                    return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }

            public override byte[] GetPreloadedEntityBody()
            {
                return body;
            }

            public override bool IsEntireEntityBodyIsPreloaded()
            {
                return body != null;
            }
        }
    }
}
