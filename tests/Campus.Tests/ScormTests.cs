using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.DataManage;
using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.Evaluators;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.Scorm.Common;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Сайт LIC с цепочкой SCORM: вспомогательные файлы сайта (Accessories, data.bin), конвейер загрузки продукта
    /// вида 1 (файл каталога - распаковка - генерация SCORM-пакета), секция ScormSection, БД проигрывателя dbScormPlayer.
    /// </summary>
    public class ScormFixture : IDisposable
    {
        public readonly LicProfile Profile = new LicProfile();
        public readonly ControllerHost Host;

        public ScormFixture()
        {
            string site = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Site");
            foreach (string file in Directory.GetFiles(Path.Combine(site, "Accessories"), "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(Profile.AppBase, file.Substring(site.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            File.Copy(Path.Combine(site, "data.bin"), Path.Combine(Profile.AppBase, "data.bin"), true);

            string playerDb = Path.Combine(Profile.Root, "ScormPlayer", "dbScormPlayer.mdb");
            Directory.CreateDirectory(Path.GetDirectoryName(playerDb));
            LicProfile.CreateDb(playerDb, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema", "dbScormPlayer.sql"));

            Profile.ExtendConfig(
@"<section name='PipeLineSection' type='Campus.Catalog.Converter.Common.PipeLine.TPipeLineConfigSectionHandler, Campus.Catalog.Converter.Common' />
    <section name='ScormSection' type='Campus.Learning.Scorm.Common.TScormConfigSectionHandler, Campus.Learning.Scorm.Common' />
  ",
@"<DataBase DataBaseName='dbScormPlayer' ProviderType='OleDbClient' ConnectionString='Provider=Microsoft.Jet.OLEDB.4.0;Data Source=&quot;" + playerDb + @"&quot;' />
  ",
@"<PipeLineSection>
    <ProductLoader Version='2.1'>
      <TPKindID>1</TPKindID>
      <command><ClassName>Campus.Catalog.Converter.Common.TLocalDiskFileNameGenerator</ClassName><AssemblyName>Campus.Catalog.Converter.Common</AssemblyName><InitializeString>" + Path.Combine(Profile.Root, "catalog") + @"</InitializeString></command>
      <command><ClassName>Campus.Catalog.Converter.Common.TUnzipConverter</ClassName><AssemblyName>Campus.Catalog.Converter.Common</AssemblyName><InitializeString></InitializeString></command>
      <command><ClassName>Campus.Learning.Scorm.Common.TMiddleToScorm</ClassName><AssemblyName>Campus.Learning.Scorm.Common</AssemblyName><InitializeString>Accessories\dsAccessories.xml</InitializeString></command>
    </ProductLoader>
  </PipeLineSection>
  <ScormSection>
    <PlayerApplicationURL>http://localhost:6651/Default.aspx</PlayerApplicationURL>
    <StoreDirectoryPath></StoreDirectoryPath>
    <InitializeServiceURL>http://localhost:6651/InitializeService.asmx</InitializeServiceURL>
  </ScormSection>
");
            Host = Profile.StartHost();
        }

        public void Dispose()
        {
            try { AppDomain.Unload(Host.Domain); } catch (AppDomainUnloadedException) { } // домен приложения ASP.NET мог уже выгрузиться
            Profile.Dispose();
        }
    }

    /// <summary>
    /// Урок в редакции LIC: продукт из каталога превращается в SCORM-пакет (011, 025), попытка в проигрывателе
    /// оценивается TScormPlayer вычислителем, который выбирает IEvaluationCreator, сессия завершается с оценкой.
    /// </summary>
    // профили LIC задают процессу APPDATA (его читает вход учащегося): классы с профилем идут по очереди
    [Collection("LIC profile")]
    public class ScormTests : IClassFixture<ScormFixture>
    {
        private readonly ControllerHost host;

        public ScormTests(ScormFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void ProductArchiveIsLoadedIntoAScormPackage()
        {
            string[] result = host.Run(h =>
            {
                string path = LoadProduct(h.Controller);
                var manifest = new XmlDocument();
                manifest.LoadXml(File.ReadAllText(Path.Combine(path, "imsmanifest.xml")).Substring(File.ReadAllText(Path.Combine(path, "imsmanifest.xml")).IndexOf("<manifest")));
                var ns = new XmlNamespaceManager(manifest.NameTable);
                ns.AddNamespace("cp", "http://www.imsglobal.org/xsd/imscp_v1p1");
                string page = File.ReadAllText(Path.Combine(path, "sco", "q9.html"));
                return new[]
                {
                    manifest.SelectNodes("//cp:organization/cp:item[@identifier='Node_root']/cp:item[@identifierref]", ns).Count + " " + manifest.SelectNodes("//cp:resource", ns).Count,
                    (page.Contains("type=\"checkbox\" name=\"answer\" value=\"q9a2\"") && page.Contains("Выберите все верные ответы.") && page.Contains("Корень из 16")) + "",
                    File.ReadAllText(Path.Combine(path, "sco", "sco.js")).StartsWith("eval(") + " " + File.Exists(Path.Combine(path, "sco", "sco.css")),
                    File.Exists(Path.Combine(path, "product.bin")) + " " + File.Exists(Path.Combine(path, "loaddate.bin")) + " " + File.Exists(Path.Combine(path, "dsStorage.xml")),
                };
            });
            Assert.Equal(new[] { "10 10", "True", "True True", "True True False" }, result);
        }

        [Fact]
        public void AttemptIsScoredAndTheSessionFinishesWithAMark()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                string path = LoadProduct(c);
                LearningCommonTests.ClearResults(c);
                // вход учащегося: договор загружается по номеру
                var contracts = (IStudyContractLoader)c.Services.GetService<IDataLoadersManager>()[c.dsProgressRegister.StudyContract];
                IStudyContract contract = contracts.FindStudyContracts(LicProfile.ContractNumber, "", "")[0];
                IStudySession session = LearningCommonTests.StartSession(c, 101);
                var player = (TScormPlayer)c.Services.GetService<IAbstractFactory>().LoadLearningProductPlayer(session);

                // попытка, какой ее записывает проигрыватель: 6 верных ответов из 8 одиночных, верный множественный,
                // неверный порядок, на один вопрос ответа нет
                var responses = new Dictionary<string, string>
                {
                    { "q1", "q1a1" }, { "q2", "q2a1" }, { "q3", "q3a1" }, { "q4", "q4a1" }, { "q5", "q5a1" }, { "q6", "q6a1" },
                    { "q7", "q7a2" }, { "q9", "q9a2,q9a1" }, { "q10", "q10a2,q10a1,q10a3" },
                };
                long attempt = RecordAttempt(c, path, responses);
                session.SetState(TScormPlayer.AttemptStatePosition, BitConverter.GetBytes(attempt));

                int finishedEvents = 0;
                player.OnLearningFinished += (sender, e) => finishedEvents++;
                player.Finish();

                // оценка сессии и ее сохранение - как по завершении плеера на странице прохождения
                session.MarkKind = c.Services.GetService<IMarkEvaluator>().GetMarkKind(session);
                c.Services.GetService<IStudySessionLoader>().SaveSession(session);
                IStudySession stored = c.Services.GetService<IStudySessionLoader>().GetFinishedForContract(contract)
                    .Single(s => s.StudySessionID == session.StudySessionID);
                return new[]
                {
                    player.GetScormPlayerData() == attempt.ToString() ? "attempt" : "other",
                    session.ProcComplete + " " + finishedEvents,
                    (stored.StudySessionStatus == EStudySessionStatus.Finished) + " " + stored.ProcComplete + " " + stored.MarkKindName,
                };
            });
            Assert.Equal(new[] { "attempt", "70 1", "True 70 хорошо" }, result);
        }

        [Fact]
        public void PlayerControlShowsThePlayerApplicationWithTheAttemptTicket()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LoadProduct(c);
                LearningCommonTests.ClearResults(c);
                IStudySession session = LearningCommonTests.StartSession(c, 101);
                session.LimitTime = session.StartTime.AddMinutes(30);
                session.SetState(TScormPlayer.AttemptStatePosition, BitConverter.GetBytes(42L));

                // элемент управления плеера, как его размещает страница прохождения
                var control = new Campus.Learning.Scorm.Web.ccScormLearningControl(c);
                control.player = c.Services.GetService<IAbstractFactory>().LoadLearningProductPlayer(session);
                var html = new StringWriter();
                control.RenderControl(new System.Web.UI.HtmlTextWriter(html));
                string text = html.ToString();
                string ticket = System.Text.RegularExpressions.Regex.Match(text, "ticket=' \\+ encodeURIComponent\\('([^']+)'\\)").Groups[1].Value;
                return new[]
                {
                    text.Contains("'http://localhost:6651/Default.aspx' + '?sessionID=' + encodeURIComponent('" + session.StudySessionID + "')") + "",
                    System.Web.Security.FormsAuthentication.Decrypt(ticket).Name + " " + System.Web.Security.FormsAuthentication.Decrypt(ticket).UserData,
                    text.Contains("function CloseScormWindow()") + " " + text.Contains("function FinishProduct()") + " " + text.Contains("Осталось") + " " + text.Contains("value=\"Закрыть\""),
                };
            });
            Assert.Equal(new[] { "True", "AttemptID 42", "True True True True" }, result);
        }

        /// <summary>
        /// Продукт TPID 10 (вид 1) в каталоге: dsStorage.xml из 10 вопросов, упакованный архиватором конвейера
        /// с паролем продукта (IPasswordGenerator, префикс "internal"), затем загрузка продукта для занятия 101.
        /// Возвращает каталог SCORM-пакета.
        /// </summary>
        internal static string LoadProduct(TController c)
        {
            var product = (ITrainingProduct)c.Services.GetService<IDataLoadersManager>()[c.dsProgressRegister.TrainingProduct].GetItem<DataRow>(10);
            var lesson = (IPersonalLesson)c.Services.GetService<IDataLoadersManager>()[c.dsProgressRegister.PersonalLesson].GetItem<DataRow>(101);
            string catalog = Path.Combine(Path.GetDirectoryName(c.ApplicationBasePath.TrimEnd(Path.DirectorySeparatorChar)), "catalog");
            if (!File.Exists(Path.Combine(catalog, "10.zip")))
            {
                string source = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(source);
                MakeStorage().WriteXml(Path.Combine(source, "dsStorage.xml"));
                var zip = new TZipConverter();
                zip.Controller = c;
                zip.Initialize("");
                File.Copy((string)zip.GetData(product, source, new Dictionary<string, object> { { "Prefix", "internal" } }), Path.Combine(catalog, "10.zip"));
                Directory.Delete(source, true);
            }
            c.Services.GetService<TInternalProductLoader>().LoadProduct(lesson, product);
            return (string)product.Content;
        }

        /// <summary>
        /// Данные продукта, как их пишет конвертер 012: группа из 8 вопросов с одним ответом, вопроса с несколькими
        /// ответами и вопроса на порядок; ответ с индексом 1 (у порядка - порядок a1, a2, a3) верный
        /// </summary>
        private static NorlavexScormData MakeStorage()
        {
            var ds = new NorlavexScormData();
            ds.Product.AddProductRow(ds.Product.NewProductRow());
            ds.Product[0].TPCode = "TP10";
            ds.Product[0].DiscipName = "Математика";
            var root = ds.Node.AddNodeRow("root", ds.NodeType.FindOrAddNew("группа"), null, 1, "Тест", 0, 0);
            DataTable question = ds.Tables.Add("Question");
            question.Columns.Add("NodeID");
            question.Columns.Add("QuestionText");
            DataTable answer = ds.Tables.Add("Answer");
            answer.Columns.Add("AnswerID");
            answer.Columns.Add("NodeID");
            answer.Columns.Add("AnswerText");
            answer.Columns.Add("IsRight", typeof(bool));
            answer.Columns.Add("Position", typeof(int));
            for (int i = 1; i <= 10; i++)
            {
                string type = i <= 8 ? "1" : i == 9 ? "2" : "5";
                string id = "q" + i;
                ds.Node.AddNodeRow(id, ds.NodeType.FindOrAddNew(type), root, 1, "Вопрос " + i, 0, 0).OrderNumber = i;
                question.Rows.Add(id, i == 9 ? "Какие числа равны 4?" : "Вопрос номер " + i);
                answer.Rows.Add(id + "a1", id, i == 9 ? "Корень из 16" : "Ответ 1", true, 1);
                answer.Rows.Add(id + "a2", id, i == 9 ? "2 + 2" : "Ответ 2", type != "1", 2);
                answer.Rows.Add(id + "a3", id, "Ответ 3", type == "5", 3);
            }
            return ds;
        }

        /// <summary>
        /// Попытка в хранилище проигрывателя (dbScormPlayer): пункты пакета по манифесту, ответы учащегося
        /// (learnerResponse) и признак результата (score) у пунктов, на которые он ответил
        /// </summary>
        private static long RecordAttempt(TController c, string packagePath, Dictionary<string, string> responses)
        {
            IDataBase db = c.Services.GetService<IDbManager>()["dbScormPlayer"];
            db.ExecuteNonQuery("insert into PackageItem (Location) values (@Location)", new TParamInfo("@Location", packagePath + "#" + Guid.NewGuid()));
            long package = Convert.ToInt64(db.ExecuteScalar("select max(Id) from PackageItem"));
            db.ExecuteNonQuery("insert into AttemptItem (PackageId, LearnerId, StartedTimestamp) values (@PackageId, @LearnerId, @Started)",
                new TParamInfo("@PackageId", package), new TParamInfo("@LearnerId", LicProfile.StudyContractID), new TParamInfo("@Started", DateTime.Now));
            long attempt = Convert.ToInt64(db.ExecuteScalar("select max(Id) from AttemptItem"));

            var manifest = new XmlDocument();
            string text = File.ReadAllText(Path.Combine(packagePath, "imsmanifest.xml"));
            manifest.LoadXml(text.Substring(text.IndexOf("<manifest")));
            foreach (XmlElement item in manifest.GetElementsByTagName("item"))
            {
                db.ExecuteNonQuery("insert into ActivityPackageItem (PackageId, ActivityIdFromManifest, DataModelCache) values (@PackageId, @Activity, @Cache)",
                    new TParamInfo("@PackageId", package), new TParamInfo("@Activity", item.GetAttribute("identifier")), new TParamInfo("@Cache", item.OuterXml));
                long activity = Convert.ToInt64(db.ExecuteScalar("select max(Id) from ActivityPackageItem"));
                string node = item.GetAttribute("identifier").Substring("Node_".Length);
                if (!responses.ContainsKey(node))
                    continue;
                db.ExecuteNonQuery("insert into ActivityAttemptItem (AttemptId, ActivityPackageId, SequencingDataCache, DataModelCache) values (@AttemptId, @Activity, @Sequencing, @DataModel)",
                    new TParamInfo("@AttemptId", attempt), new TParamInfo("@Activity", activity),
                    new TParamInfo("@Sequencing", "<item><score scaled=\"0\" /></item>"),
                    new TParamInfo("@DataModel", "<item><interactions><interaction id=\"" + item.GetAttribute("identifier") + "\" learnerResponse=\"" + responses[node] + "\" /></interactions></item>"));
            }
            return attempt;
        }
    }
}
