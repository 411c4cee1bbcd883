/*
 * Per-session helper that wraps HttpSessionState and HttpApplicationState and resolves what the
 * web shell needs through the TController in Application["Controller"]. Session state holds only
 * small values, such as the current contract id and the resolved product selection control type. A
 * new instance reloads the full contract from the data loaders the first time it is asked for it.
 * The result data set, player control types and contract object are cached per instance,
 * ProductContentController is shared across the application, and the static dictionaries are
 * shared by all sessions. Clear needs CurrentStudyContract to be set, because it uses that
 * contract's id as the key into the static cache.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using System.Web.SessionState;
using Campus.Learning.Common.Data;
using Campus.Learning.Common;
using Campus.BaseEngine.Utils;
using Campus.Learning.Common.TableLoaders;
using Campus.BaseEngine.Utils.Settings;
using Campus.BaseEngine.DataManage;
using Campus.Learning.Web.Controls;

/// <summary>
/// Данные сессии
/// </summary>
public class TSessionData
{
    /// <summary>
    /// кэш объектов d.pBelroNoResult4T_sp для каждого договора
    /// </summary>
    private static Dictionary<String, WeakReference> BelroNoResultCash = new Dictionary<string, WeakReference>();
    private HttpSessionState Session;
    private HttpApplicationState Application;
    /// <summary>
    /// Created by SessionBelroNoResult on first access and kept for the life of this instance.
    /// </summary>
    private NorlavexBELRONOResult _SessionBelroNoResult;
    /// <summary>
    /// In-memory copy of the current contract; session state keeps only its id, under the key
    /// "CurrentStudyContract".
    /// </summary>
    private IStudyContract _CurrentStudyContract;
    /// <summary>
    /// Контроллер ЛИЦ
    /// </summary>
    public TController Controller
    {
        get { return (TController)Application["Controller"]; }
    }

    /// <summary>
    /// Per-instance cache from "LessonSubkindID,TPKindID" keys or subkind-only keys to player
    /// control types, filled by GetProductPlayerType.
    /// </summary>
    private Dictionary<String, Type> ProductPlayerTypes = new Dictionary<string, Type>();

    public TSessionData(HttpSessionState Session, HttpApplicationState Application)
    {
        // Application is required. Session is stored without a check, so members that use it need
        // a request that has session state.
        ParamMissedException.CheckParam(Application, "TSessionData.ctor", "Application");
        this.Session = Session;
        this.Application = Application;
    }

    /// <summary>
    /// Данные по последнему запросу BELRONO
    /// </summary>
    public NorlavexBELRONOResult SessionBelroNoResult
    {
        get
        {
            if (_SessionBelroNoResult == null)
            {
                CreateBelroNoResult();
                // In LICScheduler mode, three columns are removed from the StudySession table
                // right after it is created. This happens once per instance, so later users of
                // this data set see the table without those columns.
                if (Controller.workMode == EWorkMode.LICScheduler)
                {
                    _SessionBelroNoResult.Tables["StudySession"].Columns.Remove("TutorID");
                    _SessionBelroNoResult.Tables["StudySession"].Columns.Remove("PlayerTypeID");
                    _SessionBelroNoResult.Tables["StudySession"].Columns.Remove("LimitTime");
                }
            }
            return _SessionBelroNoResult;
        }
    }

    /// <summary>
    /// (Ре)создает объект NorlavexBELRONOResult
    /// </summary>
    private void CreateBelroNoResult()
    {
        // Links a fresh data set to the controller's shared dsProgressRegister and to the product,
        // personal lesson and study session loaders taken from the controller's services.
        _SessionBelroNoResult = new NorlavexBELRONOResult();

        _SessionBelroNoResult.dsProgressRegister = Controller.dsProgressRegister;
        _SessionBelroNoResult.TrainingProductLoader = 
            (TTrainingProductLoader)Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.TrainingProduct];
        _SessionBelroNoResult.PersonalLessonLoader = 
            (IPersonalLessonLoader)Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.PersonalLesson];
        _SessionBelroNoResult.StudySessionLoader = 
            Controller.Services.GetService<IStudySessionLoader>();
    }
    /// <summary>
    /// Текущий договор
    /// </summary>
    public IStudyContract CurrentStudyContract
    {
        set
        {
            // Null clears both the session key and the cached object.
            if (value == null)
            {
                Session["CurrentStudyContract"] = null;
                _CurrentStudyContract = null;
                return;
            }
            // Only the id goes into session state; the getter uses it to reload the contract in a
            // later request.
            Session["CurrentStudyContract"] = value.StudyContractID;
            _CurrentStudyContract = value;
        }
        get
        {
            // Reloads only when this instance has no contract yet but the session still holds an
            // id, for example on the first access in a new request.
            if ((_CurrentStudyContract == null) && (Session["CurrentStudyContract"] != null))
            {
                var sclManager = Controller.Services.GetService<IDataLoadersManager>();
                if (sclManager == null)
                    throw new Exception("Менеджер загрузчиков данных не найден.");
                // Passes the stored id to the StudyContract loader's GetItem to fetch the matching
                // StudyContractRow.
                _CurrentStudyContract =
                    sclManager[Controller.dsProgressRegister.StudyContract].GetItem<NorlavexProgressRegister.StudyContractRow>(Session["CurrentStudyContract"]);
            }
            return _CurrentStudyContract;
        }
    }

    /// <summary>
    /// Тип контола для выбора док-а по договору
    /// </summary>
    public Type SelectProductControlType
    {
        get
        {
            try
            {
                // The control type is resolved once per session and then read back from session
                // state.
                if (Session["SelectProductControlType"] == null)
                {
                    IConfigSettings settings = Controller.Services.GetService<IConfigSettings>();
                    if (settings == null)
                        throw new TracedException("Объект настроек не задан.");
                    // Defaults to the extended selection control, given as a type name followed by
                    // an assembly name. Outside LICScheduler mode, a contract flagged IsBaseSchool
                    // switches it to the school variant.
                    String loadType = "Campus.Learning.Web.Controls.SelectProduct.ccSelectProductExt Campus.Learning.Web.Controls";
                    // Outside LICScheduler mode CurrentStudyContract is dereferenced here, so a
                    // contract must be selected before this property is read.
                    if ((Controller.workMode != EWorkMode.LICScheduler) && (CurrentStudyContract.IsBaseSchool))
                        loadType = "Campus.Learning.Web.Controls.SelectProduct.ccSelectProductSchool Campus.Learning.Web.Controls";
                    if (loadType == "")
                        throw new TracedException("Значение параметра ProductSelectControl не задано.");
                    Session["SelectProductControlType"] = TTypeLoader.LoadType(loadType);
                }
                return (Type)Session["SelectProductControlType"];
            }
            catch (Exception e)
            {
                // Any failure, including the checks above, is rethrown wrapped in a message about
                // finding the product selection control type.
                throw new TracedException("При поиске типа контрола для выбора учебного продукта произошла ошибка.", e);
            }
        }
    }

    public Type GetProductPlayerType(IStudySession session)
    {
        // The primary key joins lesson subkind and training product kind, so subkind 3 with kind 7
        // gives "3,7".
        String playerKey = session.PersonalLesson.LessonSubkindID + "," + session.TrainingProduct.TPKindID;
        String sectionName = "LearningProductPlayerControls";
        // A type already resolved for this key by this instance is returned without reading
        // configuration.
        if (ProductPlayerTypes.ContainsKey(playerKey))
            return ProductPlayerTypes[playerKey];
        IConfigSettings cs = Controller.Services.GetService<IConfigSettings>();
        /*Загружаем секцию с описанием контролов для проигрывателей*/
        Hashtable settings = cs.GetSectionValues(sectionName);
        if (settings == null)
            throw new TracedException(String.Format("Секция '{0}' с данными о контролах для проигрывателей не найдена.", sectionName));
        Type controlType = null;
        // Entries in the LearningProductPlayerControls section are tried in order: the exact
        // "subkind,kind" entry, then the subkind alone, then the "0" entry as a default, and a
        // TracedException is thrown if none exists. A type loaded from the "0" entry is cached
        // under the full key, such as "3,7".
        if ((settings[playerKey] == null) && (settings[session.PersonalLesson.LessonSubkindID.ToString()] == null))
        {
            if (settings["0"] == null)
                throw new TracedException(String.Format("Информация о типе контрала для подитпа занятия с ид '{0}' не найдена.", session.PersonalLesson.LessonSubkindID));
            controlType = TTypeLoader.LoadType(settings["0"].ToString());
        }
        else if (settings.ContainsKey(playerKey))
            controlType = TTypeLoader.LoadType(settings[playerKey].ToString());
        else
        {
            // A type loaded from a subkind-only entry is cached under the subkind alone, so
            // different product kinds of the same subkind share one lookup.
            if (ProductPlayerTypes.ContainsKey(session.PersonalLesson.LessonSubkindID.ToString()))
                return ProductPlayerTypes[session.PersonalLesson.LessonSubkindID.ToString()];
            controlType = TTypeLoader.LoadType(settings[session.PersonalLesson.LessonSubkindID.ToString()].ToString());
            // Before the type is stored, the cache key is switched to the subkind read from
            // session.LessonSubKindID.
            playerKey = session.LessonSubKindID.ToString();
        };
        
        ProductPlayerTypes.Add(playerKey, controlType);
        return controlType;
    }

    public TProductContentController ProductContentController
    {
        get
        {
            // Created on first use and kept in application state, so every session shares one
            // instance.
            if (Application["ProductContentController"] == null)
            {
                Application["ProductContentController"] = new TProductContentController(Controller);
            }
            return (TProductContentController)Application["ProductContentController"];
        }
    }

    #region Кэш потоков выполнения

    private static Dictionary<Guid, WeakReference> StudySessionLoaderCash= new Dictionary<Guid, WeakReference>();

    #endregion

    /// <summary>
    /// Очищает состояние обдъекта сессии
    /// </summary>
    public void Clear()
    {
        // The static cache is shared across sessions, so access to it is serialized by locking on
        // the dictionary itself.
        lock (BelroNoResultCash)
        {
            // CurrentStudyContract must be non-null here; a contract with no cache entry returns
            // without any change.
            if (!BelroNoResultCash.ContainsKey(CurrentStudyContract.StudyContractID))
                return; // nothing to do
            if (BelroNoResultCash[CurrentStudyContract.StudyContractID].IsAlive)
            {
                NorlavexBELRONOResult ds = (NorlavexBELRONOResult)BelroNoResultCash[CurrentStudyContract.StudyContractID].Target;
            }
            // The current contract's entry is removed whether or not its weak reference is still
            // alive.
            BelroNoResultCash.Remove(CurrentStudyContract.StudyContractID);

        }
    }
}
