/*
 * Runs a test-style learning session. It loads course content from the dsStorage.xml file in the
 * product's content folder into a cached NorlavexScormData. For a new session it mixes questions
 * into the shared NorlavexUniversal set; for a running one it reloads the saved menu state. A
 * TSimpleNavigator then moves through the menu, and each of its changes is written back through
 * TUniversalDataProvider and announced via onUpdateUI, while the node builder and HTML processor
 * turn menu items into displayable controllers. Finish runs the test checker, saves state, closes
 * the session and raises the finish and result events, and GetResultHTML renders a summary of
 * answered tasks and per-topic mastery.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.Evaluators;
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.UniversalPlayer.HtmlToImage;
using Campus.Learning.UniversalPlayer.Navigation;
using Campus.Learning.UniversalPlayer.Nodes;
using Campus.Learning.UniversalPlayer.Services;
using Campus.Learning.UniversalPlayer.TestChecker;
using Campus.Learning.UniversalPlayer.TestMixers;

namespace Campus.Learning.UniversalPlayer
{
    public class TUniversalPlayer : IUniversalPlayer, ILearningProductPlayer, IResultRendered
    {
        #region Поля

        /// <summary>
        /// Fixed for the player's lifetime; every time, limit and session status query below reads
        /// from it.
        /// </summary>
        private readonly IStudySession _studySession;
        private IController _controller;

        private INodeBuilder _nodeBuilder;

        private IMenuBuilder _menuBuilder;

        /// <summary>
        /// Склеивальщик теста
        /// </summary>
        protected ITestMixer _testMixer;

        /// <summary>
        /// Проверятель теста
        /// </summary>
        protected ITestChecker _testChecker;


        /// <summary>
        /// Stays null until getdsStorage loads it; NodeBuilder and CreateNavigator read this field
        /// directly, so they only see content if getdsStorage ran before they were created.
        /// </summary>
        protected NorlavexScormData _dsStorage;

        public NorlavexScormData dsStorage
        {
            get
            {
                // The first access reads the XML file from disk and throws TracedException if the
                // file is absent.
                return getdsStorage();
            }
        }


        /// <summary>
        /// Общий набор данных, нужно для того что бы сделать возможно отката данных и фиксации данных
        /// </summary>
        protected readonly NorlavexUniversal _dsUniversal = new NorlavexUniversal();

        /// <summary>
        /// Общий набор данных, нужно для того что бы сделать возможно отката данных и фиксации данных
        /// </summary>
        public NorlavexUniversal dsUniversal
        {
            get
            {
                return _dsUniversal;
            }
        }

        /// <summary>
        /// Происходит когда пользователю можно что-то сообщить
        /// </summary>
        public event EventHandler<EventArgs<string>> OnShowMessage;

        /// <summary>
        /// Навигация по узлам
        /// </summary>
        public IQuestionNavigator Navigator { get; protected set; }

        #endregion

        public event EventHandler<EventArgs<TTestCheckResult>> onResultReady;

        /// <summary>
        /// The handler is copied to a local so a subscriber removed between the null check and the
        /// call cannot cause a null invocation.
        /// </summary>
        protected void _onResultReady(TTestCheckResult result)
        {
            var tmp = onResultReady;
            if (tmp != null)
                tmp(this, new EventArgs<TTestCheckResult>(result));
        }

        public int GetNeededPercent()
        {
            // The threshold is a whole percent; GetResultHTML uses the same evaluator call to
            // split topics into mastered and not mastered.
            return Controller.Services.GetService<IMarkEvaluator>().GetMinGoodPercent(StudySession);
        }

        protected void showMessage(string message)
        {
            var tmp = OnShowMessage;
            if (tmp != null)
                tmp(this, new EventArgs<string>(message));
        }

        #region Конструкторы

        protected readonly TUniversalDataProvider _dataProvider;

        protected bool skipRedirect;

        /// <summary>
        /// Both arguments are required. The data provider is created before anything else so that
        /// it shares _dsUniversal with the mixer, navigator and node builder.
        /// </summary>
        public TUniversalPlayer(IStudySession StudySession, IController Controller)
        {
            if (StudySession == null)
                throw new ArgumentNullException("StudySession");
            if (Controller == null)
                throw new ArgumentNullException("Controller");


            _studySession = StudySession;
            _controller = Controller;

            _dataProvider = new TUniversalDataProvider(Controller, _dsUniversal, StudySession);

            InitComponents();

            // Services are only registered when absent, so a registration already made on the
            // controller is kept and reused by every player sharing it.
            if (!Controller.Services.ContainsService(typeof(IHTMLUrlParser)))
                Controller.Services.RegisterService(typeof(IHTMLUrlParser), new THTMLUrlParser(Controller));
            if (!Controller.Services.ContainsService(typeof(IHtmlToImageConverter)))
                Controller.Services.RegisterService(typeof(IHtmlToImageConverter),
                                                    new HtmlToImageConverter(
                                                    Controller.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "RootHtmlToImageCache")));
        }

        protected void InitComponents()
        {
            // Only the mixer is created eagerly; the checker is created on first use through
            // TestChecker.
            _testMixer = CreateMixer();
        }
        /// <summary>
        /// Создание проверятеля тестов, переопределить если нужно другой тип проверки
        /// </summary>
        /// <returns>объект проверятеля</returns>
        protected virtual ITestChecker CreateChecker()
        {
            return new TSimpleTestChecker();
        }
        /// <summary>
        /// Создание склеивателся тестов
        /// </summary>
        /// <returns>Объект склеивателя</returns>
        protected virtual ITestMixer CreateMixer()
        {
            return new TBaseTestMixer();
        }
        #endregion

        #region IUniversalPlayer Members
        /// <summary>
        /// Ссылка на контроллер
        /// </summary>
        public IController Controller
        {
            get { return _controller; }
        }

        /// <summary>
        /// Сессия обучения
        /// </summary>
        public IStudySession StudySession
        {
            get { return _studySession; }
        }
        /// <summary>
        /// Строитель nodeControll
        /// </summary>
        public virtual INodeBuilder NodeBuilder
        {
            get
            {
                // Created once and cached, so it holds whatever _dsStorage was at that moment.
                if (_nodeBuilder == null)
                {
                    _nodeBuilder = new TNodeBuilder(_dataProvider, _dsUniversal, _dsStorage, this);
                }
                return _nodeBuilder;
            }
        }

        /// <summary>
        /// Строитель меню
        /// </summary>
        public virtual IMenuBuilder MenuBuilder
        {
            get
            {
                if (_menuBuilder == null)
                {
                    _menuBuilder = new TBaseMenuBuilder();
                }
                return _menuBuilder;
            }
        }

        /// <summary>
        /// Запуск обучения, создание можели
        /// </summary>
        public virtual void Start()
        {
            // The local shadows the field but holds the same cached instance. Status New leads to
            // mixing a fresh test; any other status reloads the saved menu data.
            NorlavexScormData _dsStorage = getdsStorage();
            if (StudySession.StudySessionStatus == EStudySessionStatus.New)
                StartNewSession(_dsStorage);
            else
                LoadSessionData(_dsStorage);
        }

        private void LoadSessionData(NorlavexScormData dsStorage)
        {
            //загрузка данных если сессия уже началась
            _dataProvider.LoadData(_dsUniversal.MenuNode);

            // The navigator is built only after loading, so it receives the loaded root menu
            // items.
            InitNavigation();
        }

        private void InitNavigation()
        {
            // The old navigator is unsubscribed so that repeated Start or PrepareData calls do not
            // leave it triggering saves and UI updates.
            if (Navigator != null)
            {
                Navigator.onMenuStateChanged -= Navigator_onNodeChanged;
            }
            Navigator = CreateNavigator();
            Navigator.onMenuStateChanged += Navigator_onNodeChanged;
        }

        /// <summary>
        /// Создает объект, навигации по узлам
        /// </summary>
        protected virtual TSimpleNavigator CreateNavigator()
        {
            return new TSimpleNavigator(_dsUniversal, _dsStorage, GetMenuData());
        }
        /// <summary>
        /// Сигнализация о том что навигатор сгенерировал событие
        /// </summary>
        protected virtual void Navigator_onNodeChanged(object sender, EventArgs e)
        {
            // State is persisted before the UI is told to refresh, so the refresh reads saved
            // data.
            _dataProvider.Update(_dsUniversal.MenuNode);
            UpdateUI();
        }

        public virtual void UpdateUI()
        {
            // Raised with null event args; subscribers must not rely on them.
            var tmp = onUpdateUI;
            if (tmp != null)
                tmp(this, null);
        }


        public void CurrentMenuSetShowAnswer()
        {
            // The flag is set on the current item and the whole menu table is saved at once.
            var currmi = Navigator.GetCurrent();
            currmi.DoShowRightAnswer = true;
            _dataProvider.Update(_dsUniversal.MenuNode);
        }

        public string GetHelpPath()
        {
            var cs = Controller.Services.GetService<IConfigSettings>();
            var sec = cs.GetSection<Hashtable>("HelpFiles");

            if (sec == null) return null;

            // Keys are the product kind ID as text, e.g. kind 5 looks up "5". A missing section or
            // key yields null, and the value is URI-escaped.
            if (sec.ContainsKey(StudySession.TrainingProduct.TPKindID.ToString()))
            {
                return Uri.EscapeUriString(sec[StudySession.TrainingProduct.TPKindID.ToString()].ToString());
            }
            return null;
        }
        public string GetCommunicatePath()
        {
            var cs = Controller.Services.GetService<IConfigSettings>();
            var sec = cs.GetSection<Hashtable>("GlobalSettings");

            if (sec == null) return null;
            if (!sec.ContainsKey("CommunicateButtonTPKinds")) return null;

            // The setting is a comma list: "3, 7,," gives 3 and 7, because empty entries are
            // dropped and items trimmed. A non-numeric entry makes int.Parse throw FormatException
            // when Contains enumerates the list.
            var tpids = sec["CommunicateButtonTPKinds"].ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(i => int.Parse(i.Trim()));

            // The link is returned only for listed product kinds that also have a CommunicatePath;
            // otherwise the result is null.
            if (!tpids.Contains(StudySession.TrainingProduct.TPKindID)) return null;

            if (sec.ContainsKey("CommunicatePath"))
            {
                return Uri.EscapeUriString(sec["CommunicatePath"].ToString());
            }
            return null;
        }
        #region HACK
        public event EventHandler onUpdateUI;
        #endregion
        public int GetFullWorkTimeInSeconds()
        {
            var dat = (Controller.Services.GetService<ITestParamService>());
            // The service returns minutes, so 30 becomes 1800 seconds.
            return dat.GetTestingTime(StudySession.PersonalLesson, StudySession.TrainingProduct) * 60;
        }

        public int GetRemainingTime()
        {
            var exmTime = GetFullWorkTimeInSeconds();
            // Zero testing time means no limit and is reported as -1.
            if (exmTime == 0)
                return -1;
            // The result goes negative once time has run out: with an 1800 s limit and 1900 s
            // elapsed it returns -100.
            var st = DateTime.Now - StudySession.StartTime;
            var res = exmTime - (int)st.TotalSeconds;
            return res;
        }
        public void PrepareData()
        {
            // Same steps as LoadSessionData, made public so results can be rendered without
            // calling Start.
            _dataProvider.LoadData(_dsUniversal.MenuNode);
            InitNavigation();
        }
        public void SetCurrentAttemptCount(byte attemptCount)
        {
            // Stores the remaining attempts and marks the item answered before saving the menu
            // table.
            Navigator.GetCurrent().AttemptsRemaining = attemptCount;
            Navigator.GetCurrent().IsAnswered = true;
            _dataProvider.Update(_dsUniversal.MenuNode);
        }

        protected virtual void StartNewSession(NorlavexScormData dsStorage)
        {
            try
            {
                // Set before mixing because GetRemainingTime measures elapsed time from this
                // value.
                StudySession.StartTime = DateTime.Now;
                // The mixer fills _dsUniversal from the content storage, using the question count
                // that ITestParamService gives for this lesson and product.
                _testMixer.MixTest(StudySession, dsStorage, _dsUniversal, 
                    Controller.Services.GetService<ITestParamService>().GetQuestionsCount(StudySession.PersonalLesson, StudySession.TrainingProduct));

                InitNavigation();
                // Selects the first root item. An empty menu makes the [0] index throw, and the
                // outer catch then wraps that error in TracedException.
                Navigator.MoveItem(GetMenuData()[0]);
                // The player opens and closes a transaction only when none is already running;
                // otherwise the caller's transaction is left for the caller to commit or roll
                // back.
                bool trans = _dataProvider.DataBase.InTransaction;
                try
                {
                    if (!trans)
                        _dataProvider.DataBase.BeginTransaction();
                    //Нужно еще раз записать, для проставления возможных изменений в данных навигации
                    _dataProvider.Update(_dsUniversal.MenuNode);
                    // Reached only after the update succeeds, so if the save fails the status
                    // stays New and the next Start will mix the test again.
                    StudySession.StudySessionStatus = EStudySessionStatus.Runned;
                    if (!trans)
                        _dataProvider.DataBase.CommitTransaction();
                }
                catch (Exception)
                {
                    if (!trans)
                        _dataProvider.DataBase.RollBackTransaction();
                    throw;
                }
            }
            catch(Exception ex)
            {
                // Any failure, including one rethrown after rollback, is reported as a mixing
                // error with the cause kept as inner exception.
                throw new TracedException("При замешивании теста произошла ошибка.", ex);
            }
        }

        protected NorlavexScormData getdsStorage()
        {
            if (_dsStorage == null)
            {
                _dsStorage = new NorlavexScormData();
                // Content is treated as the product's folder path, and the file must be inside it.
                string fileScorm = Path.Combine((string)StudySession.TrainingProduct.Content, "dsStorage.xml");
                // В папке с тестом должен быть исходный файл, если его нет то типа пордукт создан не верно, или же настройки не на тот путь указывают
                if (!File.Exists(fileScorm))
                    throw new TracedException("Файл '{0}' не найден, вероятно настройка распаковщика данных осталась старой.", fileScorm);
                // Слияние необходимо для того что бы загружались только необходимые данные, 
                // оно принимает в себя Dataset и берет схему из него, причем те поля и таблицы которых нет в _dsStorage не заполняет
                _dsStorage.Merge(new NorlavexAccessories());
                _dsStorage.Merge(new NorlavexAdditionalFiles());
                _dsStorage.Merge(new NorlavexCombinedTask());
                _dsStorage.Merge(new NorlavexForm());
                _dsStorage.Merge(new NorlavexLogicSchema());
                _dsStorage.Merge(new NorlavexManyFromMany());
                _dsStorage.Merge(new NorlavexMatchList());
                _dsStorage.Merge(new NorlavexText());
                _dsStorage.Merge(new NorlavexTextPair());
                _dsStorage.Merge(new Campus.Catalog.Converter.SlideLection.Data.NorlavexSlide());
                _dsStorage.Merge(new NorlavexBlank());
                _dsStorage.Merge(new NorlavexTask());
                // задаем ключевые поля
                foreach (DataTable table in _dsStorage.Tables)
                    if (table.TableName != "AnswerLink" && table.TableName != "Product" && table.PrimaryKey.Length == 0)
                        table.PrimaryKey = new DataColumn[] { table.Columns[0] };
                // Before this read, tables already carrying a key keep it, AnswerLink and Product
                // stay unkeyed, and all others are keyed on their first column. InferSchema then
                // extends the merged schema with any tables or columns the XML adds.
                _dsStorage.ReadXml(fileScorm, XmlReadMode.InferSchema);
            }
            return _dsStorage;
        }

        /// <summary>
        /// Завершение обучения
        /// </summary>
        public virtual void Finish()
        {
            // The result is computed before anything is saved, so the checker sees the final
            // answers in memory.
            TTestCheckResult result = TestChecker.Check(this);

            _dataProvider.Update(_dsUniversal.MenuNode);

            // The completion value from the checker is copied to the session before the session is
            // finished.
            StudySession.ProcComplete = result.ProcComplite;

            StudySession.Finish();

            // The skipRedirect field is passed through to handlers of OnLearningFinished.
            LearningFinish(new FinishSessionArgs() { SkipRedirect = skipRedirect });

            // Result subscribers are notified last, after the session has been finished and the
            // finish event raised.
            var tmp = onResultReady;
            if (tmp != null)
                tmp(this, new EventArgs<TTestCheckResult>(result));
        }
        /// <summary>
        /// Ссылка на средство проверки готового теста
        /// </summary>
        protected ITestChecker TestChecker
        {
            get
            {
                // Created once through the overridable factory and cached for later calls.
                if (_testChecker == null)
                    _testChecker = CreateChecker();
                return _testChecker;
            }
        }

        /// <summary>
        /// Получает данные, необходимые для отображения сложных объектов
        /// </summary>
        public virtual object GetAdditionalData(string AdditionalDataID)
        {
            //Если сессия не была запушена - запускаем ее
            if (Navigator == null)
                Start();

            // With no current item, or a controller that does not implement
            // IAdditionalDataController, the method returns null.
            var _mi = Navigator.GetCurrent();
            if (_mi == null)
                return null;
            var _nc = GetNodeController(_mi);
            if (_nc is IAdditionalDataController)
                return (_nc as IAdditionalDataController).GetAdditionalData(AdditionalDataID);
            return null;
        }

        public void CheckSession()
        {
        }
        /// <summary>
        /// Получает, ислед узлов, пунтов меню верхнего уровня, те которые под корневыми элементами меню
        /// </summary>
        public virtual IMenuItem[] GetMenuData()
        {
            // The cache is cleared first so the root items reflect rows added or changed since the
            // last call.
            _dsUniversal.MenuNode.ClearCache();
            return _dsUniversal.MenuNode.RootMenuItems;
        }
        /// <summary>
        /// Получает построляет объект узла по данным в нем
        /// </summary>
        public virtual INodeController GetNodeController(IMenuItem node)
        {
            // htmlProcess is handed over as a delegate, so every node's HTML passes through
            // IHTMLUrlParser together with this session.
            return NodeBuilder.GetNodeController(node, new HTMLProcessor(htmlProcess));
        }

        protected virtual string htmlProcess(string indata, int width = 0, bool skipImageConvert = false)
        {
            // Width 0 and skipImageConvert false are the defaults when node code does not pass
            // them.
            return Controller.Services.GetService<IHTMLUrlParser>().ProcessHTMLText(indata, StudySession, width, skipImageConvert);
        }

        /// <summary>
        /// Получает, объект отображения пункта меню
        /// </summary>
        public virtual INodeControl GetNodeControl(IMenuItem node)
        {
            return NodeBuilder.GetNodeControl(node);
        }
        #endregion IUniversalPlayer

        protected virtual void LearningFinish(FinishSessionArgs args)
        {
            var tmp = OnLearningFinished;
            if (tmp != null)
                tmp(this, args);
        }


        #region Implementation of IResultRendered

        public event EventHandler<FinishSessionArgs> OnLearningFinished;

        public virtual string GetResultHTML()
        {
            // Loads content and menu data and rebuilds the navigator, so results can be rendered
            // on a player that never ran Start.
            getdsStorage();
            PrepareData();

            // Rows whose NodeType is "группа" are excluded, so only task nodes are counted below.
            var root_nodes_rows = _dsUniversal.MenuNode.Where(i => i.NodeType != "группа");

            // Each task is matched to its storage node, where the string NodeID is parsed as a
            // Guid, and then to that node's parent; tasks are grouped by parent. A topic's result
            // is the mean NodeResult with nulls taken as 0, e.g. 1, 0.5 and null give 1.5 / 3 =
            // 0.5. Tasks with no storage node or parent drop out, and a non-Guid NodeID throws
            // FormatException.
            var groupedResult = (from node in root_nodes_rows
                                join source in _dsStorage.Node
                                    on node.NodeID equals new Guid(source.NodeID)
                                join root in _dsStorage.Node
                                    on source.ParentNodeID equals root.NodeID
                                select new { node, source, root }
                                    into so
                                    group new { so.node, so.root } by so.root.NodeID into groupNodes
                                    select
                                    new
                                        {
                                            result = (
                        from i in groupNodes select i.node.IsNodeResultNull() ? 0M : i.node.NodeResult
                        ).Sum()
                                                     / groupNodes.Count(),
                                            caption = groupNodes.FirstOrDefault().root.Caption
                                        }).ToList();

            StringBuilder sb = new StringBuilder();
            sb.Append("<div class='learningResult'>");
            sb.Append("<h3>Результаты выполнения заданий</h3>");
            sb.Append("<table class='resultTable'>");
            // Any positive result counts as correct, so a partly right task with 0.5 appears here.
            sb.Append("<tr><td>Количество заданий, выполненных верно</td><td>" +
                      root_nodes_rows.Count(i => i.IsAnswered && i.NodeResult > 0) + "</td></tr>");
            // Answered tasks are counted as wrong only when their result is exactly zero.
            sb.Append("<tr><td>Количество заданий, выполненных неверно </td><td>" +
                      root_nodes_rows.Count(i => i.IsAnswered && i.NodeResult == 0) + "</td></tr>");
            sb.Append("<tr><td>Количество невыполненных заданий </td><td>" +
                      root_nodes_rows.Count(i => !i.IsAnswered) + "</td></tr>");
            sb.Append("<tr><td>Всего заданий </td><td>" +
                      root_nodes_rows.Count() + "</td></tr>");
            // Subclasses can add extra rows to the summary table here, before it is closed.
            FillAdditionalResultInfo(sb);
            sb.Append("</table>");
            sb.Append("<h3>Степень освоенности тем</h3>");
            sb.Append("<table class='resultTable'>");
            sb.Append("<tr><th>Наименование темы</th><th>Степень освоенности тем, % </th></tr>");

            var neededPercent = Controller.Services.GetService<IMarkEvaluator>().GetMinGoodPercent(StudySession);
            // Result is a fraction and the threshold a percent: with a threshold of 70, a result
            // of 0.7 gives 70, which counts as mastered.
            var goodResults = groupedResult.Where(i => i.result * 100 >= neededPercent).ToList();
            if (goodResults.Count > 0)
            {
                // The group header is written only when there is at least one row under it.
                sb.Append("<tr><td colspan='2' class='group'>Освоенные темы</td></tr>");
            }
            // The "0" format rounds to a whole percent, so 0.666 is shown as 67%.
            goodResults.ForEach(i => sb.Append("<tr><td>" + i.caption + "</td><td>" + (100 * i.result).ToString("0") + "%</td></tr>"));
            var badResults = groupedResult.Where(i => i.result * 100 < neededPercent).ToList();
            if (badResults.Count > 0)
            {
                sb.Append("<tr><td colspan='2' class='group'>Неосвоенные темы</td></tr>");
            }
            badResults.ForEach(i => sb.Append("<tr><td>" + i.caption + "</td><td>" + (100 * i.result).ToString("0") + "%</td></tr>"));
            sb.Append("</table>");
            sb.Append("</div>");
            return sb.ToString();
        }
        /// <summary>
        /// Does nothing by default; rows appended here must be complete table rows, since the
        /// caller closes the table right after.
        /// </summary>
        protected virtual void FillAdditionalResultInfo(StringBuilder sb)
        {
        }
        #endregion
    }
}
