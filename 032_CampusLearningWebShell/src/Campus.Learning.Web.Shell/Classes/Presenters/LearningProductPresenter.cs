/*
 * LearningProductPresenter.cs
 * Обработка событий и управление для LearningProduct.aspx (основное представление для плеера)
 */

using System;
using System.Data;
using System.Linq;

using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using System.Web;
using Campus.Learning.Web.Controls;
using Campus.BaseEngine.DataManage;
using System.Web.UI;
using Campus.BaseEngine.Utils;
using System.Resources;
using Resources;
using Campus.Catalog.Converter.Common.Data;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.Web;
using Campus.Learning.UniversalPlayer;
using Campus.Learning.Review;
using Campus.BaseEngine.Utils.Settings;
using Campus.Learning.Web.Shell.Code;
using Campus.Learning.Common.Evaluators;
using Campus.BaseEngine.DataAccess;

namespace Campus.Learning.Web
{
    /// <summary>
    /// Класс, отвечающий за функции общей обработки событий LearningProduct.aspx (основного представления плеера)
    /// </summary>
    public class LearningProductPresenter : Presenter<ILearningProductPage>
    {
        #region Свойства
        
        /// <summary>
        /// Объект-плеер
        /// </summary>
        private ILearningProductPlayer _player;

        /// <summary>
        /// The player is built lazily from the cached session through the abstract factory and the
        /// result is kept in _player. While no session is cached and no player has been built, it
        /// returns null, which CreateTrainingProductControl reports as an error.
        /// </summary>
        public ILearningProductPlayer player
        {
            get
            {
                if (_player == null)
                {
                    if (_cachedSession == null)
                        return null;
                    _player = Controller.Services.GetService<IAbstractFactory>().LoadLearningProductPlayer(_cachedSession);
                }
                return _player;
            }
        }
        /// <summary>
        /// Set only by ContinueSession. session_onFinish, CreateTrainingProductControl and
        /// control_OnLearningFinished read it to check the row state and to tell the factory which
        /// player to clear.
        /// </summary>
        private IStudySession _cachedSession;
        
        #endregion

        #region Методы

        /// <summary>
        /// Инициализировать новую сессию, и начать её
        /// </summary>
        public void InitializeNewSession(int TPID, int PersonalLessonID, Guid? ParentStudySessionID)
        {
            // The loader registered for the PersonalLesson table is fetched and cast with as. A
            // loader of another kind therefore becomes null and is reported as a missing loader
            // rather than as an invalid cast.
            var personalLessonLoader = Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.PersonalLesson] as IPersonalLessonLoader;
            if (personalLessonLoader == null)
                throw new TracedException(rsStrings.LearningProduct_LoaderNotFound);
            // The returned DataRow is cast through object to the lesson interface, so the typed
            // row the loader produces must implement IPersonalLesson.
            var lesson = (IPersonalLesson)(object)personalLessonLoader.GetItem<DataRow>(PersonalLessonID);
            // In Tester mode both the self-record check and CheckAllowNewSession are skipped, and
            // the flow goes straight to creating the session.
            if (Controller.workMode != EWorkMode.Tester)
            {
                var configSettings = Controller.Services.GetService<IConfigSettings>();
                // SelfRecordLessonSubKinds is a comma-separated list of lesson subkind IDs
                // compared as strings. For example, the setting "3,5" and a lesson of subkind 5
                // enter this branch, while subkind 4 skips it.
                var selfRecordLessonSubKinds = configSettings.GetStringItem("GlobalSettings", "SelfRecordLessonSubKinds").Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                if (selfRecordLessonSubKinds.Contains(lesson.LessonSubkindID.ToString()))
                {
                    var checkSelfRecordInPlayerVarVal = configSettings.GetStringItem("GlobalSettings", "InPlayerSelfRecordCheck").Split(new char[] { ',' });
                    // Subkinds that are also listed in InPlayerSelfRecordCheck skip the external
                    // check at this point. Only the remaining self-record subkinds call
                    // CheckSelfRecord.
                    if (!checkSelfRecordInPlayerVarVal.Contains(lesson.LessonSubkindID.ToString()))
                    {
                        var checkResult = CheckSelfRecord(lesson);
                        if (!checkResult.IsAllowed)
                        {
                            // Response.Redirect with the default endResponse ends the request by
                            // throwing ThreadAbortException. A denied lesson therefore never
                            // reaches session creation. The target URL is the one CheckSelfRecord
                            // built.
                            HttpContext.Current.Response.Redirect(checkResult.url);
                        }
                    }
                }
                CheckAllowNewSession();
            }
            try
            {
                // Both checks below run inside the try, so they surface wrapped as an
                // initialisation error. The lesson must belong to the contract currently stored in
                // session data.
                if (lesson == null)
                    throw new Exception(rsStrings.LearningProduct_LessonNotFound);
                if (lesson.StudyContractID != Page.SessionData.CurrentStudyContract.StudyContractID)
                    throw new Exception(rsStrings.LearningProduct_WrongLesson);

                // From here on, the typed row from the progress register dataset is used. The
                // enabled checker, the product loader and the new session row all take their
                // LessonID and LessonSubkindID from it.
                var loadTableLesson = this.Controller.dsProgressRegister.PersonalLesson.FindByPersonalLessonID(PersonalLessonID);

                // The enabled checker is optional. When it is registered, any exception from
                // CheckLesson becomes a LessonDenied error, which the outer catch then wraps once
                // more as an initialisation error.
                if (Controller.Services.ContainsService(typeof(Common.LessonEnabledChecker.ILessonEnabledChecker)))
                {
                    try
                    {
                        var enablerChecker = Controller.Services.GetService<Common.LessonEnabledChecker.ILessonEnabledChecker>();
                        enablerChecker.CheckLesson(loadTableLesson, lesson.StudyContractID, loadTableLesson.LessonSubkindID, TPID);
                    }
                    catch (Exception ex)
                    {
                        throw new TracedException(rsStrings.LearningProduct_LessonDenied, ex);
                    }
                }

                ITrainingProduct loadTableProduct = null;
                loadTableProduct = (ITrainingProduct)this.Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.TrainingProduct].GetItem<DataRow>(TPID);

                var loader = this.Controller.Services.GetService<TInternalProductLoader>();
                // Product content for this lesson and product is loaded before the player is
                // created from the new session row.
                loader.LoadProduct(loadTableLesson, loadTableProduct);

                // Locking the shared StudySession table serialises row creation between requests
                // that use the same session data. BeginLoadData suspends notifications, index
                // maintenance and constraints until EndLoadData runs in the finally block.
                lock (Page.SessionData.SessionBelroNoResult.StudySession)
                {
                    try
                    {
                        Page.SessionData.SessionBelroNoResult.StudySession.BeginLoadData();
                        var session = Page.SessionData.SessionBelroNoResult.StudySession.NewStudySessionRow();
                        session.StudyContractID = Page.SessionData.CurrentStudyContract.StudyContractID;
                        session.TPID = TPID;
                        session.StartTime = DateTime.Now;
                        session.LessonID = loadTableLesson.LessonID;
                        // LimitTime is set only outside Tester mode and only for a positive
                        // testing time. For example, a testing time of 30 gives a start time plus
                        // 30 minutes, while 0 leaves LimitTime unset. The service is asked twice
                        // with the same arguments.
                        if (Controller.workMode != EWorkMode.Tester &&
                            Controller.Services.GetService<ITestParamService>().GetTestingTime(loadTableLesson, loadTableProduct) > 0)
                            session.LimitTime = DateTime.Now.AddMinutes(Controller.Services.GetService<ITestParamService>().GetTestingTime(loadTableLesson, loadTableProduct));
                        session.StudySessionID = Guid.NewGuid();
                        session.LessonSubKindID = loadTableLesson.LessonSubkindID;
                        var factory = Controller.Services.GetService<IAbstractFactory>();
                        // The player is built from the row before the row is added to the table,
                        // so that the player's concrete class name can be looked up in the
                        // PlayerType directory.
                        _player = factory.LoadLearningProductPlayer(session);
                        // определяем тип плеера для сессии
                        if (Controller.workMode != EWorkMode.Tester)
                        {
                            var playerClassName = _player.GetType().FullName;
                            // Outside Tester mode, the player's full class name must exist in
                            // PlayerType. Otherwise the row is never added and no session is
                            // saved.
                            if (Controller.dsProgressRegister.PlayerType.FindByPlayerClassName(playerClassName) == null)
                                throw new TracedException("Тип плеера {0} не найден в справочнике плеееров", playerClassName);
                            else
                                session.PlayerTypeID = Controller.dsProgressRegister.PlayerType.FindByPlayerClassName(playerClassName).PlayerTypeID;
                        }
                        Page.SessionData.SessionBelroNoResult.StudySession.AddStudySessionRow(session);
                        session.LessonID = loadTableLesson.LessonID;  // сессию нельзя добавить в таблицу, не задав уже выставленный LessonID
                        // The mark source is 6 in Tester mode and 4 otherwise. TKeyManager is
                        // initialised with the lesson's contract only in Tester mode.
                        if (Controller.workMode == EWorkMode.Tester)
                        {
                            session.MarkSourceID = 6;
                            Common.TKeyManager.Initialize(loadTableLesson.StudyContractID);
                        }
                        else
                        {
                            session.MarkSourceID = 4;
                        }
                        try
                        {
                            // Saving the session, the optional parent mapping and StartSession
                            // (which saves the session again) all run in one transaction on
                            // dbBELRONOResult. Any failure rolls back the transaction and
                            // rethrows, and the redirect to the session page happens only after
                            // the commit.
                            this.Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].BeginTransaction();
                            this.Controller.Services.GetService<IStudySessionLoader>().SaveSession(session);

                            if (ParentStudySessionID != null)
                            {
                                // When a parent session ID is passed, a mapping from that parent
                                // to the new session is stored in the same transaction.
                                this.Controller.Services.GetService<IStudySessionLoader>().SaveDoublePlayerMap(ParentStudySessionID.Value, session.StudySessionID);
                            }

                            StartSession(session);
                            this.Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].CommitTransaction();
                        }
                        catch
                        {
                            this.Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].RollBackTransaction();
                            throw;
                        }

                        ((System.Web.UI.Page)Page).Response.Redirect(((System.Web.UI.Page)Page).Request.Path + "?sessionID=" + session.StudySessionID.ToString());
                    }
                    finally
                    {
                        // Runs even when the redirect above aborts the thread, so the shared table
                        // always leaves load mode.
                        Page.SessionData.SessionBelroNoResult.StudySession.EndLoadData();
                    }
                }
            }

            catch (System.Threading.ThreadAbortException)
            {
                // The redirect's ThreadAbortException is rethrown unchanged, so the general catch
                // below does not turn it into an initialisation error.
                throw;
            }
            catch (Exception E)
            {
                // Every other failure, including the TracedExceptions raised above, is wrapped
                // with the initialisation error message.
                throw new TracedException(rsStrings.LearningProduct_InitSessionError, E);
            }
        }

        /// <summary>
        /// The external self-record service is asked whether the current contract may take the
        /// lesson's TPLesson. The redirect URL is then built every time, whatever the answer;
        /// InitializeNewSession uses it only when IsAllowed is false.
        /// </summary>
        private SelfRecordCheckResult CheckSelfRecord(IPersonalLesson lesson)
        {
            var settings = Controller.Services.GetService<IConfigSettings>();
            var checkHelper = new SelfRecordCheckHelper(settings.GetStringItem("GlobalSettings", "SelfRecordCheckServiceURL"), settings.GetStringItem("GlobalSettings", "SelfRecordSecret"));
            var checkResult = checkHelper.Check(Convert.ToInt32(Page.SessionData.CurrentStudyContract.StudyContractID), lesson.TPLessonID);

            var loader = Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.PersonalLesson] as IPersonalLessonLoader;
            var markKindForContractTPLesson = loader.GetMarkKindForContractTPLesson(lesson.TPLessonID, Page.SessionData.CurrentStudyContract.StudyContractID);
            // When no mark kind is found for the contract and TPLesson, the URL carries MarkKindID
            // 0 and an empty MarkKindName.
            var markKindID = 0;
            var markKindName = "";
            if (markKindForContractTPLesson != null)
            {
                markKindID = markKindForContractTPLesson.MarkKindID;
                markKindName = markKindForContractTPLesson.MarKindName;
            }
            // Example: contract 100, mark kind 2 named Pass and TPLesson 55 give
            // base?studycontractid=100&MarkKindID=2&MarkKindName=Pass&tplessonid=55&sign=… The
            // sign value is computed by EncodeSelfRecordDataUrl from the same four values.
            checkResult.url = String.Format("{0}?studycontractid={1}&MarkKindID={2}&MarkKindName={3}&tplessonid={4}&sign={5}", 
                settings.GetStringItem("GlobalSettings", "SelfRecordServiceURL"), Page.SessionData.CurrentStudyContract.StudyContractID, markKindID, markKindName, lesson.TPLessonID,
                checkHelper.EncodeSelfRecordDataUrl(Convert.ToInt32(Page.SessionData.CurrentStudyContract.StudyContractID), lesson.TPLessonID, markKindID, markKindName));

            return checkResult;
        }

        /// <summary>
        /// The player for the cached session is finished, the mark is set, and the session is
        /// saved. The session is then unlinked from the product content, its data is cleared, and
        /// the factory drops the player. Exceptions raised along the way do not leave this method.
        /// </summary>
        private void session_onFinish(object sender, EventArgs e)
        {
            try
            {
                // If the cached session row is in Deleted state, nothing is finished and nothing
                // is saved.
                if (((DataRow)(object)this._cachedSession).RowState == DataRowState.Deleted)
                    throw new TracedException(rsStrings.LearningProduct_ParallSessionError);
                player.Finish();
                if (Controller.workMode != EWorkMode.Tester)
                {
                    // Player type 17 keeps its existing mark kind. For all other types,
                    // IMarkEvaluator computes the mark from the sender, which is cast to the
                    // session interface.
                    if (!new int[] {17}.Contains(player.StudySession.PlayerTypeID))
                    {
                        var evaluator = Controller.Services.GetService<IMarkEvaluator>();
                        player.StudySession.MarkKind = evaluator.GetMarkKind((Common.Data.IStudySession)sender);
                    }
                }
                // For a review player whose session has expired, ProcessData decides the outcome.
                // A false result or an exception replaces the mark kind with mark kind 7,
                // overriding any evaluated mark.
                if (player as ReviewPlayer != null && (player as ReviewPlayer).SessionExpired)
                {
                    bool processOk = false;
                    try
                    {
                        processOk = (player as ReviewPlayer).ProcessData();
                    }
                    catch (Exception)
                    {
                        processOk = false;
                    }
                    if (!processOk)
                    {
                        player.StudySession.MarkKind = Controller.dsProgressRegister.lst_MarkKind.FindByMarkKindID(7);
                    }
                }

                // The session is saved before it is unlinked and before its data is cleared, so
                // the stored row carries the final mark.
                SaveSession();
                Page.SessionData.ProductContentController.RemoveLinkFromProduct(player.StudySession.TrainingProduct, player.StudySession);
                player.StudySession.ClearData();
                Controller.Services.GetService<IAbstractFactory>().ClearPlayer(_cachedSession);
            }
            catch (Exception)
            {
            }
        }

        public void ContinueSession(Guid SessionID)
        {
            ParamMissedException.CheckParam(SessionID, "ContinueSession", "SessionID");
            // A session is loaded only once per presenter. A second call, after a session has been
            // cached, does nothing even when the ID differs.
            if (_cachedSession == null)
            {
                try
                {
                    _cachedSession = Controller.Services.GetService<IStudySessionLoader>().GetStudySession(SessionID);
                    // Child sessions are queried only outside Tester mode. In Tester mode the
                    // array stays empty.
                    var parallelSessions = new IStudySession[0];
                    if (Controller.workMode != Common.EWorkMode.Tester)
                    {
                        parallelSessions = Controller.Services.GetService<IStudySessionLoader>().GetChildStudySessions(SessionID);
                    }

                    // A finished session is not restarted in Tester mode, or when it has no child
                    // sessions. For example, outside Tester mode a finished session with two
                    // children still goes on to StartSession. On this early return _cachedSession
                    // stays set, so the player property can still build a player for it.
                    if (_cachedSession.StudySessionStatus == Common.EStudySessionStatus.Finished)
                    {
                        if (Controller.workMode == Common.EWorkMode.Tester 
                            || (Controller.workMode != Common.EWorkMode.Tester && parallelSessions.Length == 0))
                        {
                            return;
                        }
                    }

                    if (_cachedSession == null)
                        throw new TracedException(rsStrings.LearningProduct_SessionNotFoundError, SessionID);
                    // The session must belong to the contract currently logged in. Both this check
                    // and the not-found check are wrapped below with the continue error and the
                    // session ID.
                    if (_cachedSession.StudyContractID != Page.SessionData.CurrentStudyContract.StudyContractID)
                        throw new TracedException(rsStrings.LearningProduct_SessionWrongUser);

                    StartSession(_cachedSession);
                }
                catch (Exception E)
                {
                    throw new TracedException(rsStrings.LearningProduct_ContinueSessionError, SessionID, E);
                }
            }
        }

        /// <summary>
        /// Создать (назначить полям класса) объекты Плеера, Объекта сессии, Плейлиста, Учебного продукта
        /// </summary>
        private ILearningProductPlayer StartSession(IStudySession session)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            // A new player replaces _player. The product is loaded for the session's own lesson,
            // and the player is started before the session is linked to the product content
            // controller.
            var factory = Controller.Services.GetService<IAbstractFactory>();
            this._player = factory.LoadLearningProductPlayer(session);
            ITrainingProduct loadTableProduct = null;

            loadTableProduct = 
                (ITrainingProduct)
                this.Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.TrainingProduct].GetItem<DataRow>(session.TPID);

            var loader = Controller.Services.GetService<TInternalProductLoader>();
            loader.LoadProduct(session.PersonalLesson, loadTableProduct);

            player.Start();
            Page.SessionData.ProductContentController.AddLinkToProduct(loadTableProduct, session);
            
            // Players implementing IAntiplagiantConfirmation get their status toggled from the
            // stored procedure result. Status 2 becomes 5 when the procedure returns 1, and status
            // 5 becomes 2 when it returns 0. A null result or any other status leaves the status
            // unchanged. The cast needs a boxed int.
            if (_player is IAntiplagiantConfirmation)
            {
                var res = Controller.Services.GetService<IDbManager>()["dbPlanningEvents"].ExecuteScalar(
                    "exec pr_CreativeWorkMark_Check_Notification @StudyContractID, @LessonID, @TPID",
                    new Campus.BaseEngine.DataAccess.Common.TParamInfo("@StudyContractID", session.StudyContractID),
                    new Campus.BaseEngine.DataAccess.Common.TParamInfo("@LessonID", session.LessonID),
                    new Campus.BaseEngine.DataAccess.Common.TParamInfo("@TPID", session.TPID));
                if (res != null)
                {
                    if (session.StudySessionStatusID == 2 && (int) res == 1)
                        session.StudySessionStatusID = 5;
                    else if (session.StudySessionStatusID == 5 && (int) res == 0)
                        session.StudySessionStatusID = 2;
                }
            }

            // The session is saved on every start, so a toggled status is persisted. When called
            // from InitializeNewSession, this is the second save inside the open transaction.
            Controller.Services.GetService<IStudySessionLoader>().SaveSession(session);
            return player;
        }

        private void SaveSession()
        {
            // Saves the player's own session object, which may differ from _cachedSession when the
            // player was built directly by InitializeNewSession.
            Controller.Services.GetService<IStudySessionLoader>().SaveSession(player.StudySession);
        }

        /// <summary>
        /// Разместить на странице контрол соответствующий типу созданного плеера
        /// </summary>
        public void CreateTrainingProductControl()
        {
            // Player is null when no session has been cached and no player has been built, for
            // example before ContinueSession has loaded a session.
            if (player == null)
            {
                throw new TracedException(rsStrings.LearningProduct_PlayerIsNullError);
            }

            // Reads the cached session's row state, so it relies on ContinueSession having set
            // _cachedSession. A deleted row stops the control from being created.
            if (((DataRow)(object)_cachedSession).RowState == DataRowState.Deleted)
                throw new TracedException(rsStrings.LearningProduct_SessionIsNullError);

            // The web control type comes from session data for this session. A missing mapping is
            // reported with the lesson's subkind ID.
            Type playerTypeObj = Page.SessionData.GetProductPlayerType(player.StudySession);
            if (playerTypeObj == null)
                throw new TracedException(rsStrings.LearningProduct_WebControlNotAssigned, player.StudySession.PersonalLesson.LessonSubkindID);

            // The control class must have a public constructor that takes the controller as its
            // only argument.
            control = (ILearningProductControl)Activator.CreateInstance(playerTypeObj, Controller);

            // Разместить созданный контролл на странице
            Page.PlaceLearningProductControl(control);
            // The finish handler is attached before the player is handed to the control, so a
            // finish raised through the player reaches control_OnLearningFinished.
            player.OnLearningFinished += new EventHandler<FinishSessionArgs>(control_OnLearningFinished);

            control.player = player;
        }

        /// <summary>
        /// Holds the most recently created learning product control. It is replaced on each call to
        /// CreateTrainingProductControl.
        /// </summary>
        private ILearningProductControl control;

        void control_OnLearningFinished(object sender, FinishSessionArgs e)
        {
            try
            {
                // The session is closed in this order: its status is forced to Finished, a null
                // ProcComplete is set to 0, and EndTime is stamped, all before the mark is
                // evaluated.
                if (player.StudySession.StudySessionStatus != EStudySessionStatus.Finished)
                {
                    player.StudySession.Finish();
                }

                if (player.StudySession.IsProcCompleteNull())
                {
                    player.StudySession.ProcComplete = 0;
                }

                player.StudySession.EndTime = DateTime.Now;
                if (Controller.workMode != Common.EWorkMode.Tester)
                {
                    // Uses the same mark rules as session_onFinish, except that the evaluator
                    // receives the player's session rather than the event sender.
                    if (!new int[] { 17 }.Contains(player.StudySession.PlayerTypeID))
                    {
                        var evaluator = Controller.Services.GetService<IMarkEvaluator>();
                        player.StudySession.MarkKind = evaluator.GetMarkKind(player.StudySession);
                    }
                }
                if (player as ReviewPlayer != null && (player as ReviewPlayer).SessionExpired)
                {
                    bool processOk = false;
                    try
                    {
                        processOk = (player as ReviewPlayer).ProcessData();
                    }
                    catch (Exception)
                    {
                        processOk = false;
                    }
                    if (!processOk)
                    {
                        player.StudySession.MarkKind = Controller.dsProgressRegister.lst_MarkKind.FindByMarkKindID(7);
                    }
                }
                // Here the session is unlinked from the product content before it is saved, the
                // reverse of the order in session_onFinish.
                Page.SessionData.ProductContentController.RemoveLinkFromProduct(player.StudySession.TrainingProduct, player.StudySession);
                
                Controller.Services.GetService<IStudySessionLoader>().SaveSession(player.StudySession);
                player.StudySession.ClearData();
                Controller.Services.GetService<IAbstractFactory>().ClearPlayer(_cachedSession);

                // Redirects to the result page unless the arguments ask to skip it. Null arguments
                // also redirect.
                if (e == null || !e.SkipRedirect)
                {
                    RedirectResult();
                }
            }
            catch (Exception Ex)
            {
                // A new delegate with the same target and method compares equal, so this line
                // detaches the handler that CreateTrainingProductControl attached. The error text
                // is then shown on the page instead of being thrown.
                player.OnLearningFinished -= new EventHandler<FinishSessionArgs>(control_OnLearningFinished);
                Page.AddErrorMessage(TExceptionTextBuilder.GetExceptionText(Ex));
            }

        }

        /// <summary>
        /// Redirects to LearningResult.aspx, passing the session ID in the sessionid query
        /// parameter.
        /// </summary>
        private void RedirectResult()
        {
            ((System.Web.UI.Page)Page).Response.Redirect("LearningResult.aspx" + "?sessionid=" + player.StudySession.StudySessionID.ToString());
        }

        public void CheckSessionState()
        {
            // The stored row is read again, so a status of 3 written by another request also
            // triggers the redirect to results, even when the in-memory session is not Finished.
            if (player.StudySession.StudySessionStatus == EStudySessionStatus.Finished
                || Controller.Services.GetService<IStudySessionLoader>().GetStudySession(player.StudySession.StudySessionID).StudySessionStatusID
                    == 3)
            {
                RedirectResult();
            }
        }

        public void CheckAllowNewSession()
        {
            
        }

        public string GetVirtualAuditoryName()
        {
            return "";
        }

        #endregion


    }
}
