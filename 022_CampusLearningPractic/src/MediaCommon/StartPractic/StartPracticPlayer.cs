/*
 * Implements the universal player for a practice-start product. It caches the product's unpacked
 * SCORM data set, read from dsStorage.xml. It checks in the practice database whether the contract
 * has a qualifying event and resolves the contract practice record. For each record it builds the
 * task HTML once, from the first profile's themes, and stores it. It also builds the report
 * download URL and reads GlobalSettings values, and it relies on GetModDiscipId resolving the
 * session's personal lesson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Web;
using Campus.Learning.Common;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common.Data;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.Interfaces.Configurators;
using Campus.BaseEngine.Utils.Settings;
using Campus.Learning.UniversalPlayer;
using Campus.Learning.UniversalPlayer.Navigation;
using Campus.Learning.Common.TableLoaders;
using Campus.Utils.Core.Reports;
using Campus.Learning.UniversalPlayer.HtmlToImage;
using static Campus.Learning.Common.Data.NorlavexProgressRegister;
using System.Web.Security;
using System.Data.SqlClient;

namespace Campus.Learning.Practic
{
    public partial class StartPracticPlayer : IUniversalPlayer
    {
        /// <summary>
        /// Хранилище распакованных данных
        /// </summary>
        protected NorlavexScormData _dsStorage;

        /// <summary>
        /// Both arguments are required; a null one throws ArgumentNullException before any state is
        /// set.
        /// </summary>
        public StartPracticPlayer(IStudySession StudySession, IController Controller)
        {
            if (StudySession == null)
                throw new ArgumentNullException("StudySession");
            if (Controller == null)
                throw new ArgumentNullException("Controller");
            this.StudySession = StudySession;
            this.Controller = Controller;

        }

        /// <summary>
        /// Контроллер HTTP
        /// </summary>
        public IController Controller { get; private set; }

        /// <summary>
        /// Текущий сессия обучения
        /// </summary>
        public IStudySession StudySession { get; private set; }

        #region Реализация ILearningProductPlayer
        public void Start()
        {

            // Stamps the local start time and moves the session to InProcess, the status the
            // download handler requires, then persists it.
            StudySession.StartTime = System.DateTime.Now;
            StudySession.StudySessionStatus = EStudySessionStatus.InProcess;
            Controller.Services.GetService<IStudySessionLoader>().SaveSession(StudySession);
        }

        public event EventHandler<FinishSessionArgs> OnLearningFinished;
        #endregion

        #region IUniversalPlayer Member
        public IQuestionNavigator Navigator { get; private set; }

        public event EventHandler onUpdateUI;

        public event EventHandler<BaseEngine.Utils.EventArgs<Learning.UniversalPlayer.TestChecker.TTestCheckResult>> onResultReady;
        #endregion

        /// <summary>
        /// Распакованные данные.
        /// </summary>
        public NorlavexScormData dsStorage
        {
            get
            {
                return getdsStorage();
            }
        }

        /// <summary>
        /// Builds the data set on first use and caches it in _dsStorage, so later calls return the
        /// same instance. The product content folder must contain dsStorage.xml, or a
        /// TracedException is thrown.
        /// </summary>
        protected NorlavexScormData getdsStorage()
        {
            if (_dsStorage == null)
            {
                _dsStorage = new NorlavexScormData();

                // TrainingProduct.Content is treated as the folder path of the unpacked product.
                string dataFilePath = Path.Combine((string)StudySession.TrainingProduct.Content, "dsStorage.xml");
                if (!File.Exists(dataFilePath))
                    throw new TracedException("Файл '{0}' не найден, вероятно настройка распаковщика данных осталась старой.", dataFilePath);

                // dsStorage returns _dsStorage here because the field is already assigned, so
                // these merges add the typed tables and schemas to the same set before the XML is
                // read.
                dsStorage.Merge(new NorlavexAccessories());
                dsStorage.Merge(new NorlavexAdditionalFiles());
                dsStorage.Merge(new NorlavexCombinedTask());
                dsStorage.Merge(new NorlavexForm());
                dsStorage.Merge(new NorlavexLogicSchema());
                dsStorage.Merge(new NorlavexManyFromMany());
                dsStorage.Merge(new NorlavexMatchList());
                dsStorage.Merge(new NorlavexText());
                dsStorage.Merge(new NorlavexTextPair());
                dsStorage.Merge(new NorlavexBlank());
                dsStorage.Merge(new NorlavexTask());
                // Добавляем PrimaryKey к таблицам, у которых нет PK и которым он необходим для методов DataTable.
                foreach (DataTable table in _dsStorage.Tables)
                    if (table.TableName != "AnswerLink" &&
                        table.TableName != "Product" &&
                        table.PrimaryKey.Length == 0)
                        table.PrimaryKey = new DataColumn[] { table.Columns[0] };

                // Инициализируем схему распарсенных данных.
                dsStorage.ReadXml(dataFilePath, XmlReadMode.InferSchema);
            }

            return _dsStorage;
        }

        /// <summary>
        /// True when dbPractic has a ContractPractice row for this contract and module discipline
        /// whose event GUID matches an Event of type 119 with an order set. The query returns 1 or
        /// nothing, so any non-null scalar means allowed.
        /// </summary>
        public bool AllowPractic
        {
            get
            {
                var db = Controller.Services.GetService<IDbManager>()["dbPractic"];
                var execResult = db.ExecuteScalar(@"select 1 from ContractPractice cp (nolock) inner join ContingentC..Event e (nolock) " +
                    "on e.EventGUID = cp.EventGUID AND e.EventTypeID = 119 AND e.OrderID is not null where cp.StudyContractID=@StudyContractID AND cp.ModDiscipID=@ModDiscipID",
                    new TParamInfo("@StudyContractID", StudySession.StudyContractID),
                    new TParamInfo("@ModDiscipID", GetModDiscipId()));
                return execResult != null;
            }
        }

        /// <summary>
        /// Calls pr_GetContractPracticeID and expects exactly one row. With zero or several rows,
        /// or a null table, it returns -1 with the default outputs. Example: a row with ID 42,
        /// season 7 and IsTaskGenerated null gives 42, false and 7.
        /// </summary>
        public int GetContractPracticeID(int studyContractID, int modDiscipID, int lessonID, out bool IsTaskGenerated, out int PracticeSeasonID)
        {
            var db = Controller.Services.GetService<IDbManager>()["dbPractic"];
            var execResult = db.ExecuteTable("exec dbo.pr_GetContractPracticeID @StudyContractID, @ModDiscipID, @LessonID ",
                new TParamInfo("@StudyContractID", studyContractID),
                new TParamInfo("@ModDiscipID", modDiscipID),
                new TParamInfo("@LessonID", lessonID));
            // The outputs get defaults first, so every path, including the -1 return, assigns
            // them.
            IsTaskGenerated = false;
            PracticeSeasonID = -1;
            if (execResult != null && execResult.Rows.Count == 1)
            {
                if (!execResult.Rows[0].IsNull("IsTaskGenerated"))
                    IsTaskGenerated = (bool)execResult.Rows[0]["IsTaskGenerated"];

                if (!execResult.Rows[0].IsNull("PracticeSeasonID"))
                    PracticeSeasonID = (int)execResult.Rows[0]["PracticeSeasonID"];

                // ContractPracticeID is cast without a null check, so the procedure's single row
                // must carry a value.
                return (int)execResult.Rows[0]["ContractPracticeID"];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Acts only when a contract practice record exists and is not yet marked generated, so the
        /// HTML is written once per record. Each theme under the first Profile row that has at
        /// least one task contributes its caption and the HTML of its first task.
        /// </summary>
        public void GenerateTaskImage()
        {
            var studyContractId = int.Parse(StudySession.StudyContractID);
            var modDiscId = GetModDiscipId();
            var lessonId = StudySession.LessonID;
            bool IsTaskGenerated = false;
            int PracticeSeasonID = -1;
            var contractPracticeId = GetContractPracticeID(studyContractId,
        modDiscId, lessonId, out IsTaskGenerated, out PracticeSeasonID);
            if (contractPracticeId != -1 && IsTaskGenerated == false)
            {
                var dbPractic = Controller.Services.GetService<IDbManager>()["dbPractic"];

                // The dbInfo key basePracticTaskPath must be non-empty, or an exception stops
                // generation before any update.
                string tasksPath = (string)dbPractic.ExecuteScalar(@"SELECT di.[Value] FROM dbInfo AS di WHERE di.[Key] = 'basePracticTaskPath'");
                if (string.IsNullOrEmpty(tasksPath))
                    throw new Exception("в dbInfo не задана настройка пути basePracticTaskPath");

                var taskHtml = "";
                var converter = Controller.Services.GetService<IHtmlToImageConverter>();
                var nodes = new List<PracticProfile>();
                #region Parser
                // Rebuilds a profile, theme and task tree: themes are Node rows whose ParentNodeID
                // is the profile's NodeID, and tasks are Task rows carrying the theme's NodeID.
                foreach (DataRow profile in dsStorage.Tables["Profile"].Rows)
                {
                    PracticProfile pract_profile = new PracticProfile();
                    pract_profile.NodeID = profile["NodeID"].ToString();
                    pract_profile.Themes = new List<PracticTheme>();
                    foreach (var node in dsStorage.Node.Select($"ParentNodeID = '{pract_profile.NodeID}'"))
                    {
                        PracticTheme theme = new PracticTheme();
                        theme.NodeID = node["NodeID"].ToString();
                        theme.Tasks = new List<PracticTask>();
                        theme.Name = node["Caption"].ToString();
                        foreach (var task in dsStorage.Tables["Task"].Select($"NodeID = '{theme.NodeID}'"))
                        {
                            theme.Tasks.Add(new PracticTask()
                            {
                                Html = task["TaskText"].ToString()
                            });
                        }
                        pract_profile.Themes.Add(theme);
                    }
                    nodes.Add(pract_profile);
                }
                #endregion
                // Only the first profile is used; with no Profile rows nothing is written and the
                // flag stays unset.
                var profile1 = nodes.FirstOrDefault();
                if (profile1 != null)
                {
                    foreach (var theme in profile1.Themes)
                    {
                        // A theme with no tasks is skipped entirely, caption included.
                        if (theme.Task != null)
                        {
                            taskHtml += theme.Name + "<br><br>";
                            // A separator follows a task unless its theme is last in the list.
                            // Example: A with task x and B with task y give
                            // A<br><br>x<br><br>B<br><br>y. If the last theme has no task, the
                            // text ends with <br><br>.
                            taskHtml += theme.Task.Html + (profile1.Themes.IndexOf(theme) != profile1.Themes.Count - 1 ? "<br><br>" : "");
                        }
                    }
                    taskHtml = $"<p align = \"justify\">{taskHtml}</p>";

                    var objectsFactory = Controller.Services.GetService<IDbManager>()["dbPractic"].ObjectFactory;
                    // Builds the command directly, typing TaskHtml as NVarChar with size -1, which
                    // SqlClient treats as nvarchar(max).
                    var cmd = objectsFactory.CreateCommand() as SqlCommand;
                    cmd.CommandText = "update ContractPractice set TaskHtml = @TaskHtml where ContractPracticeID = @ContractPracticeID";
                    cmd.Parameters.Add("@ContractPracticeID", SqlDbType.Int);
                    cmd.Parameters.Add("@TaskHtml", SqlDbType.NVarChar, -1);
                    cmd.Parameters["@ContractPracticeID"].Value = contractPracticeId;
                    cmd.Parameters["@TaskHtml"].Value = taskHtml;
                    // The catch rethrows the exception unchanged; finally closes the connection
                    // whether or not the update succeeds.
                    try
                    {
                        cmd.Connection.Open();
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        cmd.Connection.Close();
                    }
                    // Reached only if the HTML update did not throw, so a record is flagged as
                    // generated only after its HTML has been written.
                    dbPractic.ExecuteNonQuery($"update ContractPractice set IsTaskGenerated = 1 where ContractPracticeID = {contractPracticeId}");
                }
            }
        }
        #region Layort Template
        public event EventHandler<BaseEngine.Utils.EventArgs<string>> OnShowMessage;

        #endregion

        #region Методы необходимые для страницы обертки

        /// <summary>
        /// Builds the same report URL as the download handler but with no AuthToken entry in the
        /// query parameters; it only returns the URL.
        /// </summary>
        public string GetDocumentsLink()
        {
            IConfigSettings configSettings = (IConfigSettings)this.Controller.Services.GetService<IConfigSettings>();
            DataBaseSection section = configSettings.GetSection<DataBaseSection>("DataBaseSection");
            if ((object)section["dbReports"] == null)
                throw new Exception("Не задано соединение dbReports");
            TDataBaseDescriptor dataBaseDescriptor = section["dbReports"];
            bool IsGenerated = false;
            int PracticeSeasonID = -1;
            var conytractPracticeID = GetContractPracticeID(int.Parse(StudySession.StudyContractID), GetModDiscipId(),
                StudySession.LessonID, out IsGenerated, out PracticeSeasonID);
            ReportsQueryStringParameters stringParameters = new ReportsQueryStringParameters()
            {
                _parameters = new Dictionary<string, string>
                {
                    { "ContractPracticeID", conytractPracticeID.ToString() },
                    { "PracticeSeasonID", PracticeSeasonID.ToString() }
                },
                IsCacheable = true,
                IsSignable = false,
                ReportFilename = GetParam("DirectToPracticDocumentReport"),
                ConnectionString = dataBaseDescriptor.ConnectionString,
                AuthToken = System.Web.HttpContext.Current.User.Identity.Name
            };
            return HttpHelper.GetReportRedirectDownloadReportUrl(stringParameters, GetParam("ReportServerUrl"));
        }

        /// <summary>
        /// PersonalLesson must be a PersonalLessonRow with module and discipline-version rows;
        /// otherwise the as-cast yields null and the member access throws NullReferenceException.
        /// </summary>
        public int GetModDiscipId()
        {
            return ((this.StudySession.PersonalLesson as PersonalLessonRow).lst_ModuleRow.lst_ModDiscipVersionRow.ModDiscipID);
        }

        #endregion

        #region Методы 

        /// <summary>
        /// Reads a value from the GlobalSettings hashtable. A missing section throws
        /// ArgumentNullException, and a missing key throws an Exception naming the key. The value
        /// goes through ToString, so a stored number 5 comes back as "5".
        /// </summary>
        public string GetParam(string paramName)
        {
            var configSettings = this.Controller.Services.GetService<IConfigSettings>();
            System.Collections.Hashtable hashtable1 = configSettings.GetSection<System.Collections.Hashtable>("GlobalSettings");
            if (hashtable1 == null)
                throw new System.ArgumentNullException("section");

            if (!hashtable1.ContainsKey(paramName))
                throw new System.Exception("Параметр конфига " + paramName + " не задан.");

            var value = hashtable1[paramName].ToString();
            return value;
        }

        #endregion

    }
}
