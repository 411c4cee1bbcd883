/*
 * Lets a learner pick one of several training products for a lesson, and serves the practice task
 * and report link for that lesson. The chosen product is kept as an ASCII key
 * "TPID_TPKindID_LessonID_LessonSubkindID" in the session state slot MULTIPLE_STATE_POSITION, and
 * an Int32 attempt counter is kept in the next slot. These slots are read by session ID through
 * IStudySessionLoader and written with StudySession.SetState followed by SaveSession. Product
 * lists and access checks come from the dbProgressRegister connection, and practice data comes
 * from dbPractic plus the lazily loaded dsStorage data set. Many interface members throw
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.UniversalPlayer;
using Campus.Learning.UniversalPlayer.Helpers;
using Campus.Learning.UniversalPlayer.Navigation;
using Campus.Learning.UniversalPlayer.TestChecker;
using static Campus.Learning.Common.Data.NorlavexProgressRegister;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using Campus.Utils.Core.Reports;
using Campus.Learning.UniversalPlayer.HtmlToImage;

namespace Campus.Learning.MultipleProduct
{
    public class MultipleProductPlayer : IUniversalPlayer, ILearningProductPlayer
    {
        /// <summary>
        /// Cache for dsStorage: null until getdsStorage builds and fills it the first time it is
        /// read, then returned as is on every later read.
        /// </summary>
        protected NorlavexScormData _dsStorage;

        /// <summary>
        /// State slot holding the selected product key as ASCII bytes; every Has*, Get* and Set*
        /// selection method and SetSelectedProduct use this same slot.
        /// </summary>
        public static readonly int MULTIPLE_STATE_POSITION = 114;

        /// <summary>
        /// State slot for the attempt counter, stored as the four bytes from
        /// BitConverter.GetBytes(int).
        /// </summary>
        public static readonly int MULTIPLE_STATE_ATTEMPTCOUNT_POSITION = 115;
        /// <summary>
        /// Key layout for a selection: TPID 12, TPKindID 3, LessonID 45, LessonSubkindID 6 give
        /// "12_3_45_6", which GetSourceMultiple_Params splits on '_' back into [12, 3, 45, 6].
        /// </summary>
        public static readonly string PARAMS_KEY_FORMAT = "{0}_{1}_{2}_{3}";

        /// <summary>
        /// This method and the next two pass the current session ID, or the given pair of IDs,
        /// straight to IStudySessionLoader.
        /// </summary>
        public Guid? GetParentStudySessionID()
        {
            return Controller.Services.GetService<IStudySessionLoader>().GetParentStudySessionID(this.StudySession.StudySessionID);
        }

        public IStudySession[] GetChildStudySessions()
        {
            return Controller.Services.GetService<IStudySessionLoader>().GetChildStudySessions(this.StudySession.StudySessionID);
        }

        public void SaveDoublePlayerMap(Guid ParentStudySessionID, Guid ChildStudySessionID)
        {
            Controller.Services.GetService<IStudySessionLoader>().SaveDoublePlayerMap(ParentStudySessionID, ChildStudySessionID);
        }

        /// <summary>
        /// True when the selection slot holds at least one byte; it reads through the loader by
        /// session ID rather than from the StudySession object.
        /// </summary>
        public bool HasSourceMultiple_Params()
        {
            byte[] buffer = Controller.Services.GetService<IStudySessionLoader>().GetState(StudySession.StudySessionID, MULTIPLE_STATE_POSITION);
            return buffer != null && buffer.Length > 0;
        }

        /// <summary>
        /// An empty or missing slot counts as 0; otherwise the first four bytes are decoded as
        /// Int32, so a slot shorter than four bytes makes ToInt32 throw ArgumentException.
        /// </summary>
        public int GetAttemptCount()
        {
            byte[] buffer = Controller.Services.GetService<IStudySessionLoader>().GetState(StudySession.StudySessionID, MULTIPLE_STATE_ATTEMPTCOUNT_POSITION);
            if (buffer != null && buffer.Length > 0)
            {
                return BitConverter.ToInt32(buffer, 0);
            }
            return 0;
        }

        public void IncreaseAttemptCount()
        {
            // Read, add one, write back: a stored 2 becomes the bytes of 3, and the whole session
            // is then saved.
            this.StudySession.SetState(MULTIPLE_STATE_ATTEMPTCOUNT_POSITION, BitConverter.GetBytes(this.GetAttemptCount() + 1));
            Controller.Services.GetService<IStudySessionLoader>().SaveSession(this.StudySession);
        }


        /// <summary>
        /// Returns the PersonalLessonID scalar, or null when no PersonalLesson row matches the
        /// contract, lesson and TP; values go in as SQL parameters.
        /// </summary>
        public Object GetPersonalLessonID(int LessonID, int TPID, int StudyContractID)
        {
            Object retVal = Controller.Services.GetService<IDbManager>()["dbProgressRegister"]
                .ExecuteScalar("select PersonalLessonID from PersonalLesson where StudyContractID=@StudyContractID AND LessonID=@LessonID AND TPID=@TPID",
                new TParamInfo("@StudyContractID", StudyContractID),
                new TParamInfo("@LessonID", LessonID),
                new TParamInfo("@TPID", TPID));
            return retVal;
        }
        
        /// <summary>
        /// Access is false when there is no personal lesson or the procedure returns null;
        /// otherwise the result is unboxed as bool, so the procedure must return a bit value.
        /// </summary>
        public bool CheckHasAccess(int LessonID, int TPID, int StudyContractID)
        {
            bool hasAccess = false;
            Object PersonalLessonID = GetPersonalLessonID(LessonID, TPID, StudyContractID);
            if (PersonalLessonID != null)
            {
                Object result = Controller.Services.GetService<IDbManager>()["dbProgressRegister"]
                    .ExecuteScalar(" exec dbMajor.dbo.pr_CheckLessonHasAccess @PersonalLessonID ",
                    new TParamInfo("@PersonalLessonID", PersonalLessonID));
                if (result!=null)
                {
                    hasAccess=(bool)result;
                }
            }
            return hasAccess;
        }

        /// <summary>
        /// Splits the stored key on '_' and parses every part, so "12_3_45_6" gives [12, 3, 45, 6];
        /// an empty slot gives an empty array and a non-numeric part makes int.Parse throw
        /// FormatException.
        /// </summary>
        public int[] GetSourceMultiple_Params()
        {
            byte[] buffer = Controller.Services.GetService<IStudySessionLoader>().GetState(StudySession.StudySessionID, MULTIPLE_STATE_POSITION);
            if (buffer != null && buffer.Length > 0)
            {
                string productkeys = Encoding.ASCII.GetString(buffer);
                string[] 	prms = productkeys.Split(new char[] { '_' });
				return prms.Select(x=>int.Parse(x)).ToArray();
            }
            return new int[0];
        }

        /// <summary>
        /// Same check on the same slot as HasSourceMultiple_Params.
        /// </summary>
        public bool HasSelectedFromMultiple_Params()
        {
            byte[] buffer = Controller.Services.GetService<IStudySessionLoader>().GetState(StudySession.StudySessionID, MULTIPLE_STATE_POSITION);
            return buffer != null && buffer.Length > 0;
        }

        /// <summary>
        /// Returns the raw key string, or null when the slot is empty.
        /// </summary>
        public string GetSelectedFromMultiple_Params()
        {
            byte[] buffer = Controller.Services.GetService<IStudySessionLoader>().GetState(StudySession.StudySessionID, MULTIPLE_STATE_POSITION);
            if (buffer != null && buffer.Length > 0)
            {
                return Encoding.ASCII.GetString(buffer);
            }
            return null;
        }
        public void SetSelectedFromMultiple_Params(int TPID, int TPKindID, int LessonID, int LessonSubkindID)
        {
            // The key is written only once: if a selection is already stored, a later call with
            // other values changes nothing and saves nothing. SetSelectedProduct overwrites
            // instead.
            if (!HasSelectedFromMultiple_Params())
            {
                this.StudySession.SetState(MULTIPLE_STATE_POSITION, Encoding.ASCII.GetBytes(string.Format(PARAMS_KEY_FORMAT, TPID, TPKindID, LessonID, LessonSubkindID)));
                Controller.Services.GetService<IStudySessionLoader>().SaveSession(this.StudySession);
            }
        }

        public MultipleProductPlayer(Campus.Learning.Common.Data.IStudySession StudySession, Campus.BaseEngine.Interfaces.IController Controller)
        {
            if (StudySession == null)
                throw new ArgumentNullException("StudySession");
            if (Controller == null)
                throw new ArgumentNullException("Controller");

            this.StudySession = StudySession;
            this.Controller = Controller;
        }

        public Campus.BaseEngine.Interfaces.IController Controller { get; private set; }

        public Campus.Learning.Common.Data.IStudySession StudySession { get; private set; }

        /// <summary>
        /// A session that is neither Active nor Completed becomes Active, with the local start time
        /// stamped and the session saved; a session that is already Active or Completed is left
        /// alone, so a repeated Start keeps its StartTime.
        /// </summary>
        public void Start()
        {

            if (this.StudySession.StudySessionStatus != EStudySessionStatus.Active && this.StudySession.StudySessionStatus != EStudySessionStatus.Completed)
            {
                this.StudySession.StartTime = DateTime.Now;
                this.StudySession.StudySessionStatus = EStudySessionStatus.Active;
                Controller.Services.GetService<IStudySessionLoader>().SaveSession(this.StudySession);
            }

        }

        public void Finish()
        {
            throw new NotImplementedException();
        }

        public Object GetAdditionalData(string AdditionalDataID)
        {
            throw new NotImplementedException();
        }

        public void CheckSession()
        {
            throw new NotImplementedException();
        }

        public event EventHandler<FinishSessionArgs> OnLearningFinished;

        public Campus.Learning.UniversalPlayer.IMenuItem[] GetMenuData()
        {
            throw new NotImplementedException();
        }

        public event EventHandler onUpdateUI;

        public int GetRemainingTime()
        {
            throw new NotImplementedException();
        }

        public void PrepareData()
        {
            throw new NotImplementedException();
        }

        public void SetCurrentAttemptCount(byte attemptCount)
        {
            throw new NotImplementedException();
        }

        public event EventHandler<Campus.BaseEngine.Utils.EventArgs<TTestCheckResult>> onResultReady;

        public int GetNeededPercent()
        {
            throw new NotImplementedException();
        }

        #region MultipleProductPlayer Members

        /// <summary>
        /// Reading this property triggers the one-time load in getdsStorage.
        /// </summary>
        public Catalog.Converter.Scorm.Data.NorlavexScormData dsStorage
        {
            get { return getdsStorage(); }
        }

        /// <summary>
        /// Runs pr_Get_MultiplePlayerProducts for the session's contract, lesson and TP, and turns
        /// each result row into one SelectableTrainingProduct. Only NextRowID may be DB null; the
        /// other columns are cast directly.
        /// </summary>
        public List<SelectableTrainingProduct> GetMultipleTrainingProductList()
        {
            var db = Controller.Services.GetService<IDbManager>()["dbProgressRegister"];
            var res = db.ExecuteTable(" exec pr_Get_MultiplePlayerProducts @StudyContractID, @LessonID, @TPID ",
                new TParamInfo("@StudyContractID", this.StudySession.StudyContractID),
                new TParamInfo("@LessonID", this.StudySession.LessonID),
                new TParamInfo("@TPID", this.StudySession.TPID));
            var list = new List<SelectableTrainingProduct>();
            foreach (DataRow row in res.Rows)
                list.Add(new SelectableTrainingProduct()
                {
                    RowID = (int)row["RowID"],
                    NextRowID = row.IsNull("NextRowID") ? (int?)null : (int?)row["NextRowID"],
                    TPID = (int)row["TPID"],
                    TPKindID = (int)row["TPKindID"],
                    LessonID = (int)row["LessonID"],
                    LessonSubkindID = (int)row["LessonSubkindID"],
                    Name = (string)row["LSKName"],
                });
            return list;
        }

        public void SetSelectedProduct(string productkey)
        {
            // Overwrites the selection slot with the given key and does not check it first.
            this.StudySession.SetState(MULTIPLE_STATE_POSITION, Encoding.ASCII.GetBytes(productkey));
            // When the counter reads 0 (empty slot or stored zero), four zero bytes are written,
            // so the slot is filled before the single SaveSession that stores both changes.
            if (GetAttemptCount() == 0)
            {
                this.StudySession.SetState(MULTIPLE_STATE_ATTEMPTCOUNT_POSITION, BitConverter.GetBytes(0));
            }
            Controller.Services.GetService<IStudySessionLoader>().SaveSession(this.StudySession);
        }
        #endregion

        
        /// <summary>
        /// Builds the data set once. It merges the schema of each Norlavex table set so the XML has
        /// typed tables to fill, keys the tables that lack a key, then reads dsStorage.xml from the
        /// product's content folder. It throws TracedException when that file is absent.
        /// </summary>
        protected NorlavexScormData getdsStorage()
        {
            if (_dsStorage == null)
            {
                _dsStorage = new NorlavexScormData();
                // TrainingProduct.Content is cast to string and used as the folder path.
                string filePath = Path.Combine((string)StudySession.TrainingProduct.Content, "dsStorage.xml");
                if (!File.Exists(filePath))
                    throw new TracedException("Файл '{0}' не найден, вероятно настройка распаковщика данных осталась старой.", filePath);
                _dsStorage.Merge(new NorlavexAccessories());
                _dsStorage.Merge(new NorlavexAdditionalFiles());
                _dsStorage.Merge(new NorlavexCombinedTask());
                _dsStorage.Merge(new NorlavexForm());
                _dsStorage.Merge(new NorlavexLogicSchema());
                _dsStorage.Merge(new NorlavexManyFromMany());
                _dsStorage.Merge(new NorlavexMatchList());
                _dsStorage.Merge(new NorlavexText());
                _dsStorage.Merge(new NorlavexTextPair());
                _dsStorage.Merge(new NorlavexBlank());
                _dsStorage.Merge(new NorlavexTask());
                
                foreach (DataTable tbl in _dsStorage.Tables)
                {
                    // AnswerLink and Product are skipped. Any other table without a primary key
                    // gets its first column as the key, so that column's values must be unique in
                    // the XML for ReadXml to load it.
                    if (tbl.TableName == "AnswerLink" || tbl.TableName == "Product")
                        continue;
                    if (tbl.PrimaryKey.Length == 0)
                        tbl.PrimaryKey = new DataColumn[] { tbl.Columns[0] };
                }

                // InferSchema also adds tables and columns found in the XML that the merged schema
                // lacks.
                _dsStorage.ReadXml(filePath, System.Data.XmlReadMode.InferSchema);
            }
            return _dsStorage;
        }
        #region Practice Members


        public string GetHelpPath()
        {
            throw new NotImplementedException();
        }

        public string GetCommunicatePath()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Requires a dbReports connection and then finds the practice row for the session's
        /// contract and module discipline. It builds a cacheable, unsigned report download URL from
        /// that ID, two GlobalSettings values, the dbReports connection string and the current web
        /// user's name as the auth token. When no single practice row exists, the ID passed is
        /// "-1".
        /// </summary>
        public string GetDocumentsLink()
        {
            IConfigSettings cs = Controller.Services.GetService<IConfigSettings>();
            Campus.BaseEngine.Interfaces.Configurators.DataBaseSection ds = cs.GetSection<Campus.BaseEngine.Interfaces.Configurators.DataBaseSection>("DataBaseSection");
            if (ds["dbReports"] == null)
            {
                throw new Exception("Не задано соединение dbReports");
            }
            Campus.BaseEngine.Interfaces.Configurators.TDataBaseDescriptor dbDescr = ds["dbReports"];

            bool IsTaskGenerated;
            // StudyContractID is a string on the session, so a non-numeric value makes Int32.Parse
            // throw FormatException.
            int ContractPracticeID = GetContractPracticeID(Int32.Parse(this.StudySession.StudyContractID),GetModDiscipId(), out IsTaskGenerated);

            string url = HttpHelper.GetReportRedirectDownloadReportUrl(
                new ReportsQueryStringParameters()
                    {
                    _parameters = new Dictionary<string, string>() { {"ContractPracticeID", ContractPracticeID.ToString()}},
                    IsCacheable = true,
                    IsSignable = false,
                    ReportFilename = GetParam("DirectToPracticDocumentReport"),
                    ConnectionString = dbDescr.ConnectionString,
                    AuthToken = System.Web.HttpContext.Current.User.Identity.Name,
                    },
                    GetParam("ReportServerUrl")
            );
            return url;
        }

        public bool AllowPractic
        {
            get
            {
                // True when at least one practice row for the contract and module discipline joins
                // to an event of the fixed type that has a non-null OrderID; the query yields 1
                // for a match and null otherwise. GetContractPracticeID uses the same join.
                return Controller.Services.GetService<IDbManager>()["dbPractic"].ExecuteScalar(@"select 1 from ContractPractice cp (nolock) inner join ContingentC..Event e (nolock)
                 on e.EventGUID = cp.EventGUID AND e.EventTypeID = 119 AND e.OrderID is not null where cp.StudyContractID=@StudyContractID AND cp.ModDiscipID=@ModDiscipID",
                    new TParamInfo("@StudyContractID", this.StudySession.StudyContractID),
                    new TParamInfo("@ModDiscipID", GetModDiscipId())
                ) != null;
            }
        }
        /// <summary>
        /// Возвращает id строки из таблица практики
        /// </summary>
        /// <returns></returns>
        public int GetContractPracticeID(int studyContractID, int modDiscipID, out bool IsTaskGenerated)
        {
            DataTable dt = null;
            dt = Controller.Services.GetService<IDbManager>()["dbPractic"]
                .ExecuteTable(@"select cp.ContractPracticeID, cp.IsTaskGenerated from ContractPractice cp (nolock) inner join ContingentC..Event e (nolock)
                 on e.EventGUID = cp.EventGUID AND e.EventTypeID = 119 AND e.OrderID is not null where cp.StudyContractID=@StudyContractID AND cp.ModDiscipID=@ModDiscipID",
                    new TParamInfo("@StudyContractID", studyContractID),
                    new TParamInfo("@ModDiscipID", modDiscipID));
            // When the rows do not number exactly one (none, or two or more), the method returns
            // -1 and IsTaskGenerated stays false. A DB-null IsTaskGenerated is also read as false.
            IsTaskGenerated = false;
            if (dt != null && dt.Rows.Count == 1)
            {
                if (!dt.Rows[0].IsNull("IsTaskGenerated"))
                    IsTaskGenerated = (bool)dt.Rows[0]["IsTaskGenerated"];
                return (int)dt.Rows[0]["ContractPracticeID"];
            }
            else
                return -1;
        }
        /// <summary>
        /// Формирует и сохраняет текст задания практики
        /// </summary>
        public void GenerateTaskImage()
        {
            int studyContractID = int.Parse(this.StudySession.StudyContractID);
            int modleDiscipID = GetModDiscipId();
            bool IsTaskGenerated;

            int contractPracticeID = GetContractPracticeID(studyContractID, modleDiscipID, out IsTaskGenerated);

            // Continues only for a single practice row whose task HTML has not been generated yet;
            // otherwise the method does nothing.
            if (contractPracticeID != -1 && !IsTaskGenerated)
            {
                Object oPath = Controller.Services.GetService<IDbManager>()["dbPractic"].ExecuteScalar("SELECT di.[Value] FROM dbInfo AS di WHERE di.[Key] = 'basePracticTaskPath'");
                // The basePracticTaskPath setting must be present; a null or empty value throws.
                if (string.IsNullOrEmpty((string)oPath))
                {
                    throw new Exception("в dbInfo не задана настройка пути basePracticTaskPath");
                }
                string content = "";

                Controller.Services.GetService<IHtmlToImageConverter>();
                
                List<PracticProfile> profiles = new List<PracticProfile>();
                PracticProfile profile = null;
                PracticTheme theme = null;
                // Builds a profile, theme and task tree from dsStorage. Every Profile row is one
                // profile; its themes are the Node rows whose ParentNodeID equals that profile's
                // NodeID; each theme's tasks are the Task rows with the theme's NodeID.
                foreach (DataRow row in dsStorage.Tables["Profile"].Rows)
                {
                    profile = new PracticProfile
                    {
                        NodeID = row["NodeID"].ToString(),
                        Themes = new List<PracticTheme>()
                    };

                    foreach (DataRow row1 in dsStorage.Node.Select(String.Format("ParentNodeID = '{0}'", profile.NodeID)))
                    {
                        

                        theme = new PracticTheme
                        {
                            NodeID = row1["NodeID"].ToString(),
                            Tasks = new List<PracticTask>(),
                            Name = row1["Caption"].ToString()
                        };

                        foreach (DataRow row2 in dsStorage.Tables["Task"].Select(String.Format("NodeID = '{0}'", theme.NodeID)))
                        {
                            theme.Tasks.Add(new PracticTask { Html = row2["TaskText"].ToString() });
                        }

                        profile.Themes.Add(theme);
                    }
                    profiles.Add(profile);
                }

                // Only the first profile is used, and from each theme only its first task. For
                // themes A with task a, B with no task, and C with task c, the content is
                // "A<br><br>a<br><br>C<br><br>c". The trailing break is dropped only when the
                // theme is last by index, so if taskless B were last, A's text would keep its
                // trailing breaks. With no profile, nothing is written and the flag stays unset.
                if (profiles.FirstOrDefault() != null)
                {
                    foreach (var t in profiles.FirstOrDefault().Themes)
                    {
                        if (t.Task != null)
                        {
                            content = content + t.Name + "<br><br>";
                            content = content + t.Task.Html + (profiles.FirstOrDefault().Themes.IndexOf(t) != profiles.FirstOrDefault().Themes.Count - 1 ? "<br><br>" : "");
                        }
                    }

                    content = String.Format("<p align = \"justify\">{0}</p>", content);

                    // A raw SqlCommand from the dbPractic factory sends TaskHtml as NVarChar with
                    // size -1, which is nvarchar(max). The connection is closed in finally even
                    // when the update throws.
                    var connFactory = Controller.Services.GetService<IDbManager>()["dbPractic"].ObjectFactory;
                    SqlCommand cmd = connFactory.CreateCommand() as SqlCommand;
                    cmd.CommandText = @"update ContractPractice set TaskHtml = @TaskHtml where ContractPracticeID = @ContractPracticeID";
                    cmd.Parameters.Add("@ContractPracticeID", SqlDbType.Int);
                    cmd.Parameters.Add("@TaskHtml", SqlDbType.NVarChar, -1);

                    cmd.Parameters["@ContractPracticeID"].Value = contractPracticeID;
                    cmd.Parameters["@TaskHtml"].Value = content;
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
                    // The flag is set in a separate statement only after the HTML update
                    // succeeded; if that update threw, the flag stays unset and a later call
                    // regenerates the task.
                    Controller.Services.GetService<IDbManager>()["dbPractic"].ExecuteNonQuery("update ContractPractice set IsTaskGenerated = 1 where ContractPracticeID = " + contractPracticeID);
                }
            }
        }

        #endregion

        #region IUniversalPlayer Members

        public IQuestionNavigator Navigator { get; private set; }
        public event EventHandler<BaseEngine.Utils.EventArgs<string>> OnShowMessage;
        public void UpdateUI()
        {
            throw new NotImplementedException();
        }

        public INodeController GetNodeController(IMenuItem node)
        {
            throw new NotImplementedException();
        }

        public INodeControl GetNodeControl(IMenuItem node)
        {
            throw new NotImplementedException();
        }
        public void CurrentMenuSetShowAnswer()
        {
            throw new NotImplementedException();
        }
        #endregion

        #region
        /// <summary>
        /// Walks from PersonalLesson to the module row and then to the discipline version row. If
        /// PersonalLesson is not a PersonalLessonRow, the "as" cast yields null and this throws
        /// NullReferenceException.
        /// </summary>
        private int GetModDiscipId()
        {
            var personalLessonRow = (StudySession.PersonalLesson as PersonalLessonRow);
            return personalLessonRow.lst_ModuleRow.lst_ModDiscipVersionRow.ModDiscipID;
        }
        
        /// <summary>
        /// Reads from the GlobalSettings hashtable: a missing section or key throws, and a present
        /// value is returned through ToString.
        /// </summary>
        private string GetParam(string paramName)
        {
            IConfigSettings cs = Controller.Services.GetService<IConfigSettings>();
            Hashtable section = cs.GetSection<Hashtable>("GlobalSettings");
            if (section == null)
                throw new ArgumentNullException("section");
            if (!section.ContainsKey(paramName))
                throw new Exception("Параметр конфига " + paramName + " не задан.");
            string value = section[paramName].ToString();
            return value;
        }
        #endregion
    }

    /// <summary>
    /// Holds the HTML text of one practice task, taken from the TaskText column.
    /// </summary>
    public class PracticTask
    {
        #region Properties
        public string Html { get; set; }
        #endregion
    }

    /// <summary>
    /// Holds one theme node with its caption and tasks. Task returns the first task, or null when
    /// Tasks is empty; Tasks must be set, or FirstOrDefault throws ArgumentNullException.
    /// </summary>
    public class PracticTheme
    {
        #region Properties

        public List<PracticTask> Tasks { get; set; }
        public string Name { get; set; }

        public string NodeID { get; set; }

        public PracticTask Task
        {
            get { return Tasks.FirstOrDefault(); }
        }

        #endregion
    }

    /// <summary>
    /// Holds one profile node and its themes, as built by GenerateTaskImage.
    /// </summary>
    public class PracticProfile
    {
        #region Properties

        public string NodeID { get; set; }
        public List<PracticTheme> Themes { get; set; } 
        #endregion
    }

}
