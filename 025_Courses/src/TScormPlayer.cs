using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;

using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Evaluation;
using Campus.Learning.Scorm.Common.BasicWebPlayer.InitializeService;
using Microsoft.LearningComponents.Storage.DataSet;

namespace Campus.Learning.Scorm.Common
{
    /// <summary>
    /// Плеер SCORM-пакетов: учебный продукт (SCORM-пакет, сгенерированный TMiddleToScorm) проходится во внешнем
    /// приложении-проигрывателе (ScormSection.PlayerApplicationURL), попытка учащегося создается веб-службой
    /// инициализации проигрывателя и хранится в его БД (dbScormPlayer). По завершении попытка читается
    /// (NorlavexTraining) и оценивается вычислителем, который выбирает IEvaluationCreator по виду продукта.
    /// </summary>
    public class TScormPlayer : ILearningProductPlayer
    {
        /// <summary>
        /// Позиция состояния сессии, в которой хранится идентификатор попытки в проигрывателе
        /// </summary>
        public const int AttemptStatePosition = 1;

        private IController _Controller;
        private IStudySession _StudySession;

        public TScormPlayer(IStudySession StudySession, IController Controller)
        {
            ParamMissedException.CheckParam(StudySession, "ctor", "StudySession");
            ParamMissedException.CheckParam(Controller, "ctor", "Controller");
            _StudySession = StudySession;
            _Controller = Controller;
        }

        #region ILearningProductPlayer

        public IController Controller
        {
            get { return _Controller; }
        }

        public IStudySession StudySession
        {
            get { return _StudySession; }
        }

        /// <summary>
        /// Начало (продолжение) сессии: у сессии должна быть попытка в проигрывателе
        /// </summary>
        public void Start()
        {
            if (StudySession.StudySessionStatus == EStudySessionStatus.Finished)
                return;

            if (StudySession.StudySessionStatus != EStudySessionStatus.Started)
                StudySession.StudySessionStatus = EStudySessionStatus.Started;

            if (GetAttemptID() == null)
                InitializeAttempt();
        }

        /// <summary>
        /// Завершение: попытка оценивается, сессия завершается, подписчики получают OnLearningFinished
        /// </summary>
        public void Finish()
        {
            if (StudySession.StudySessionStatus != EStudySessionStatus.Finished)
            {
                StudySession.ProcComplete = Evaluate();
                StudySession.Finish();
            }

            EventHandler<FinishSessionArgs> handler = OnLearningFinished;
            if (handler != null)
                handler(this, new FinishSessionArgs());
        }

        /// <summary>
        /// Дополнительные данные - файл пакета учебного продукта по имени (путь относительно каталога пакета)
        /// </summary>
        public object GetAdditionalData(string AdditionalDataID)
        {
            ParamMissedException.CheckParam(AdditionalDataID, "GetAdditionalData", "AdditionalDataID");

            string root = Path.GetFullPath(ProductPath);
            string fileName = Path.GetFullPath(Path.Combine(root, AdditionalDataID.Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar)));
            // за пределы каталога пакета не выходим
            if (!fileName.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar) || !File.Exists(fileName))
                return null;
            return File.ReadAllBytes(fileName);
        }

        /// <summary>
        /// Проверка сессии перед показом проигрывателя: сессия не завершена и у нее есть попытка
        /// </summary>
        public void CheckSession()
        {
            if (StudySession.StudySessionStatus == EStudySessionStatus.Finished)
                return;

            if (GetAttemptID() == null)
                InitializeAttempt();
        }

        public event EventHandler<FinishSessionArgs> OnLearningFinished;

        #endregion

        #region Данные для элемента управления проигрывателя (026)

        /// <summary>
        /// Полное время на прохождение, в секундах (0 - без ограничения)
        /// </summary>
        public int GetFullWorkTimeInSeconds()
        {
            if (IsLimitTimeNull())
                return 0;
            return Math.Max(0, (int)(StudySession.LimitTime - StudySession.StartTime).TotalSeconds);
        }

        /// <summary>
        /// Оставшееся время, в секундах; без ограничения времени - int.MaxValue
        /// </summary>
        public int GetRemainTimeInSeconds()
        {
            if (IsLimitTimeNull())
                return int.MaxValue;
            return (int)Math.Max(0, Math.Min(int.MaxValue, (StudySession.LimitTime - DateTime.Now).TotalSeconds));
        }

        /// <summary>
        /// Данные для проигрывателя (UserData билета "AttemptID"): идентификатор попытки
        /// </summary>
        public string GetScormPlayerData()
        {
            long? attemptID = GetAttemptID();
            if (attemptID == null)
                attemptID = InitializeAttempt();
            return attemptID.Value.ToString();
        }

        /// <summary>
        /// Путь справки по виду продукта (секция HelpFiles: ключ - TPKindID)
        /// </summary>
        public string GetHelpPath()
        {
            Hashtable section = Controller.Services.GetService<IConfigSettings>().GetSection<Hashtable>("HelpFiles");
            string key = StudySession.TrainingProduct.TPKindID.ToString();
            if (section == null || !section.ContainsKey(key))
                return null;
            return Uri.EscapeUriString(section[key].ToString());
        }

        /// <summary>
        /// Путь страницы "Задать вопрос" (GlobalSettings: CommunicatePath для видов продукта CommunicateButtonTPKinds)
        /// </summary>
        public string GetCommunicatePath()
        {
            Hashtable section = Controller.Services.GetService<IConfigSettings>().GetSection<Hashtable>("GlobalSettings");
            if (section == null || !section.ContainsKey("CommunicateButtonTPKinds") || !section.ContainsKey("CommunicatePath"))
                return null;

            bool enabled = section["CommunicateButtonTPKinds"].ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(id => id.Trim() == StudySession.TrainingProduct.TPKindID.ToString());
            return enabled ? Uri.EscapeUriString(section["CommunicatePath"].ToString()) : null;
        }

        #endregion

        #region Попытка в проигрывателе

        private ScormSection Section
        {
            get
            {
                ScormSection section = Controller.Services.GetService<IConfigSettings>().GetSection<ScormSection>("ScormSection");
                if (section == null)
                    throw new TracedException("Не найдена секция '{0}'.", "ScormSection");
                return section;
            }
        }

        /// <summary>
        /// Каталог пакета учебного продукта (распакованный и сгенерированный TInternalProductLoader)
        /// </summary>
        private string ProductPath
        {
            get
            {
                string content = StudySession.TrainingProduct.Content as string;
                if (!string.IsNullOrEmpty(content))
                    return content;
                string tempDirectoryName = Controller.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "TempDirectoryName");
                return Path.Combine(Path.Combine(Path.GetTempPath(), tempDirectoryName), StudySession.TPID.ToString());
            }
        }

        /// <summary>
        /// Идентификатор попытки сессии (хранится в состоянии сессии), null - попытки нет
        /// </summary>
        public long? GetAttemptID()
        {
            byte[] state = StudySession.GetState(AttemptStatePosition);
            if (state == null || state.Length != sizeof(long))
                return null;
            return BitConverter.ToInt64(state, 0);
        }

        /// <summary>
        /// Создание попытки в проигрывателе для пакета продукта; пакет выкладывается в хранилище
        /// пакетов проигрывателя (ScormSection.StoreDirectoryPath), если оно задано
        /// </summary>
        private long InitializeAttempt()
        {
            ScormSection section = Section;
            string packagePath = ProductPath;
            if (!string.IsNullOrEmpty(section.StoreDirectoryPath))
                packagePath = PublishPackage(packagePath, Path.Combine(section.StoreDirectoryPath, StudySession.TPID.ToString()));

            using (InitializeService service = new InitializeService())
            {
                if (!string.IsNullOrEmpty(section.InitializeServiceURL))
                    service.Url = section.InitializeServiceURL;
                IStudyContract contract = StudySession.StudyContract;
                long attemptID = service.InitializeAttempt(packagePath, StudySession.StudyContractID, contract != null ? contract.FullName : StudySession.StudyContractID);
                StudySession.SetState(AttemptStatePosition, BitConverter.GetBytes(attemptID));
                return attemptID;
            }
        }

        /// <summary>
        /// Копирование пакета в хранилище проигрывателя (если там нет пакета той же загрузки - loaddate.bin)
        /// </summary>
        private static string PublishPackage(string source, string target)
        {
            string sourceDate = Path.Combine(source, "loaddate.bin");
            string targetDate = Path.Combine(target, "loaddate.bin");
            if (Directory.Exists(target) && File.Exists(targetDate) && File.Exists(sourceDate)
                && File.ReadAllText(targetDate) == File.ReadAllText(sourceDate))
                return target;

            if (Directory.Exists(target))
                Directory.Delete(target, true);
            foreach (string dir in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(Path.Combine(target, dir.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar)));
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                File.Copy(file, Path.Combine(target, file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar)), true);
            return target;
        }

        /// <summary>
        /// Попытка учащегося из хранилища проигрывателя: пункты пакета и пункты попытки
        /// </summary>
        public NorlavexTraining LoadAttempt(long AttemptID)
        {
            IDataBase db = Controller.Services.GetService<IDbManager>()["dbScormPlayer"];
            NorlavexTraining dsTraining = new NorlavexTraining();
            db.ExecuteTable(dsTraining.ActivityPackageItem,
                "select Id, ActivityIdFromManifest, DataModelCache from ActivityPackageItem where PackageId in (select PackageId from AttemptItem where Id = @AttemptID)",
                new TParamInfo("@AttemptID", AttemptID));
            db.ExecuteTable(dsTraining.ActivityAttemptItem,
                "select Id, ActivityPackageId, SequencingDataCache, DataModelCache from ActivityAttemptItem where AttemptId = @AttemptID",
                new TParamInfo("@AttemptID", AttemptID));
            return dsTraining;
        }

        /// <summary>
        /// Процент выполнения по попытке: продукт (product.bin) оценивается вычислителем вида продукта
        /// </summary>
        private int Evaluate()
        {
            long? attemptID = GetAttemptID();
            if (attemptID == null)
                return 0;

            NorlavexTraining dsTraining = LoadAttempt(attemptID.Value);
            IProduct product = Controller.Services.GetService<ProductStorage>().Get(ProductPath);
            IProductEvaluator evaluator = Controller.Services.GetService<IEvaluationCreator>().CreateProductEvaluator(StudySession.TrainingProduct.TPKindID.ToString());
            int result = evaluator.Evaluate(product, dsTraining);

            // продукт без вопросов (-1) пройден, если его открыли
            if (result < 0)
                return 100;
            return Math.Min(100, result);
        }

        private bool IsLimitTimeNull()
        {
            DataRow row = StudySession as DataRow;
            return row != null && row.Table.Columns.Contains("LimitTime") && row.IsNull("LimitTime");
        }

        #endregion
    }
}
