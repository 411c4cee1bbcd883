/*
 * Reads and writes study sessions, their saved states and the parent–child links between sessions
 * in the dbBELRONOResult database, plus a few lookups in other databases. GetStudySession and
 * GetChildStudySessions fill a fresh NorlavexBELRONOResult dataset on each call and wire this
 * loader and the training product and personal lesson loaders into it. A session returned by
 * GetStudySession gets a mark when its onFinish event fires. SaveSession writes the session row
 * first and then each buffered state through SetState, which requires the row to exist already.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Utils;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.Evaluators;
using Campus.BaseEngine.DataAccess.Common;
namespace Campus.Learning.Common.TableLoaders
{
    public class TStudySessionLoader : IStudySessionLoader
    {
        protected NorlavexProgressRegister _dsProgressRegister;
        protected NorlavexProgressRegister dsProgressRegister
        {
            get
            {
                // Taken from the controller on first use and cached afterwards.
                if (_dsProgressRegister == null)
                {
                    _dsProgressRegister = Controller.dsProgressRegister;
                }
                return _dsProgressRegister;
            }
        }
        TController Controller;
        readonly string MarkSourceFilter;
        private Campus.BaseEngine.DataAccess.IDbManager dbManager;
        private Campus.BaseEngine.DataManage.IDataLoadersManager dataLoader;


        TTrainingProductLoader TrainingProdutLoader
        {
            // Finds the loader registered in dataLoader for the TrainingProduct table and casts
            // it; the same pattern is used for PersonalLesson below.
            get { return (TTrainingProductLoader)dataLoader[dsProgressRegister.TrainingProduct]; }
        }

        IPersonalLessonLoader PersonalLessonLoader
        {
            get { return (IPersonalLessonLoader)dataLoader[dsProgressRegister.PersonalLesson]; }
        }

        public List<int> GetTPLessonList(int StudyContractID, int TechnologyID)
        {
           List<int> lst = new List<int>();
           // Runs pr_GetTPLesson with both ids and collects the TPLessonID column of every
           // returned row, in the order returned.
           DataTable dt = dbManager["dbProgressRegister"].ExecuteTable("exec pr_GetTPLesson " + StudyContractID + "," + TechnologyID);
            foreach (DataRow row in dt.Rows)
            {
                lst.Add((int)row["TPLessonID"]);
            }
            return lst;
        }

        public Guid GetAllowLessonAccess_CreativeReportID(int StudyContractID, int LessonSubKindID)
        {
            // The scalar result is cast straight to Guid.
            Guid guid = (Guid)dbManager["dbProgressDoc"].ExecuteScalar("exec pr_Get_AllowLessonAccess_CreativeReportID " + StudyContractID + "," + LessonSubKindID);
            return guid;
        }



        public TStudySessionLoader(IDataLoadersManager dataLoader, IDbManager dbManager, TController Controller)
        {
            this.Controller = Controller;
            MarkSourceFilter = "MarkSourceID = 4 AND ";
            this.dbManager = dbManager;
            this.dataLoader = dataLoader;
        }

        #region IStudySessionLoader Members

        public IStudySession[] GetUnFinishedForContract(IStudyContract Contract)
        {
            return null;
        }

        public IStudySession[] GetFinishedForContract(IStudyContract Contract)
        {
            return null;
        }

        /**
        * protected method SetState
        * Сохранение состояния сессии по позиции в БД
        * @guid StudySessionID
        * @int Position
        * @byte[] StateData
        */
        protected void SetState(Guid StudySessionID, int Position, byte[] StateData)
        {
            // State rows are only written for a session already in the database; SaveSession meets
            // this by updating the session row first.
            if (!CheckSesionExists(StudySessionID))
            {
                throw new TracedException("При сохранении состояния для сессии с ид '{0}' не найдена запись о сессии.", StudySessionID);
            }
            string SQL = rsSQL.SetStudySessionState;
            IObjectsFactory factory = dbManager["dbBELRONOResult"].ObjectFactory;
            DbCommand cmd = factory.CreateCommand();
            cmd.CommandText = SQL;
            cmd.Parameters.Add(factory.CreateParameter("@StudySessionStateID", typeof(Guid), ParameterDirection.Input));
            cmd.Parameters.Add(factory.CreateParameter("@StudySessionID", typeof(Guid), ParameterDirection.Input));
            cmd.Parameters.Add(factory.CreateParameter("@Position", typeof(int), ParameterDirection.Input));
            cmd.Parameters.Add(factory.CreateParameter("@State", typeof(byte[]), ParameterDirection.Input));

            // Each saved state gets a newly generated StudySessionStateID, so repeated calls
            // produce new id values.
            cmd.Parameters["@StudySessionStateID"].Value = Guid.NewGuid();
            cmd.Parameters["@StudySessionID"].Value = StudySessionID;
            cmd.Parameters["@Position"].Value = Position;
            cmd.Parameters["@State"].Value = StateData;
            dbManager["dbBELRONOResult"].ExecuteNonQuery(cmd);
        }

        /**
        * public method GetState
        * Получения состояния сессии по позиции из БД
        * @guid StudySessionID
        * @int Position

        */
        public byte[] GetState(Guid StudySessionID, int Position)
        {
            // The session id and position are put into the rsSQL.GetStudySessionState template
            // with String.Format.
            Object tmp = dbManager["dbBELRONOResult"].ExecuteScalar(String.Format(rsSQL.GetStudySessionState, StudySessionID, Position));
            if (tmp == null)
            {
                // A missing state yields an empty array instead of null, so callers can test
                // Length.
                return new byte[0];
            }
            else
            {
                return (Byte[])tmp;
            }
        }

        public byte[] GetStateOtherSession(Guid StudySessionID, int Position)
        {
            // Same as GetState but uses the rsSQL.GetStudySessionStateOther query template.
            Object tmp = dbManager["dbBELRONOResult"].ExecuteScalar(String.Format(rsSQL.GetStudySessionStateOther, StudySessionID, Position));
            if (tmp == null)
            {
                return new byte[0];
            }
            else
            {
                return (Byte[])tmp;
            }
        }

        public IStudySession GetStudySession(Guid StudySessionID)
        {
            // A new dataset is built on every call, so sessions from separate calls do not share
            // rows.
            var dsResult = new NorlavexBELRONOResult();
            dsResult.dsProgressRegister = Controller.dsProgressRegister;
            dbManager["dbBELRONOResult"].ExecuteTable(dsResult.StudySession, "select * from StudySession (nolock) where StudySessionID='" + StudySessionID + "'");
            dsResult.StudySessionLoader = this;
            dsResult.TrainingProductLoader = TrainingProdutLoader;
            dsResult.PersonalLessonLoader = PersonalLessonLoader;
            if (dsResult.StudySession.Rows.Count > 0)
            {
                var session = (IStudySession)dsResult.StudySession.Rows[0];
                // Subscribes the returned session so that result_onFinish can set its mark when
                // the session finishes.
                session.onFinish += new EventHandler(result_onFinish);
                return session;
            }
            else
                return null;
        }

        public Guid? GetParentStudySessionID(Guid StudySessionID)
        {
            object obj = dbManager["dbBELRONOResult"].ExecuteScalar(
                "select ParentStudySessionID from DoublePlayerMap (nolock) where ChildStudySessionID = '" + StudySessionID.ToString() + "'"
            );

            // Returns null both when no DoublePlayerMap row exists and when ParentStudySessionID
            // is NULL.
            if (obj != null && obj != DBNull.Value)
                return (Guid)obj;

            return null;
        }

        public IStudySession[] GetChildStudySessions(Guid ParentStudySessionID)
        {
            var dsResult = new NorlavexBELRONOResult();
            dsResult.dsProgressRegister = Controller.dsProgressRegister;
            dbManager["dbBELRONOResult"].ExecuteTable(
                dsResult.StudySession,
                "select ss.* from StudySession ss (nolock) join DoublePlayerMap m (nolock) on ss.StudySessionID = m.ChildStudySessionID where m.ParentStudySessionID = '" + ParentStudySessionID + "'"
            );
            dsResult.StudySessionLoader = this;
            dsResult.TrainingProductLoader = TrainingProdutLoader;
            dsResult.PersonalLessonLoader = PersonalLessonLoader;
            if (dsResult.StudySession.Rows.Count > 0)
            {
                // Returns every child row; no child is subscribed to onFinish here. When there are
                // no children, an empty array is returned instead of null.
                var sessions = (IStudySession[])dsResult.StudySession.Select();
                return sessions;
            }
            else
                return new IStudySession[0];
        }

        /// <summary>
        /// Связывание родительской и дочерней сессии
        /// </summary>
        public void SaveDoublePlayerMap(Guid ParentStudySessionID, Guid ChildStudySessionID)
        {
            // Uses the IDbManager taken from the controller's services, not the dbManager field.
            this.Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].ExecuteNonQuery(
                String.Format("exec pr_SaveDoublePlayerMap '{0}', '{1}';", ParentStudySessionID, ChildStudySessionID)
            );
        }

        void result_onFinish(object sender, EventArgs e)
        {
            // Sessions with PlayerTypeID 17 keep their MarkKind unchanged; for every other player
            // type, the mark is computed by the IMarkEvaluator service.
            if (!(new int[] { 17 }).Contains(((IStudySession)sender).PlayerTypeID))
            {
                ((IStudySession)sender).MarkKind = Controller.Services.GetService<IMarkEvaluator>().GetMarkKind((IStudySession)sender);
            }
        }



        /// <summary>
        /// Проверяет наличие сессии в БД
        /// </summary>
        /// <param name="SessionID">Идентификатор сессии</param>
        /// <returns>true - есть, false - нет</returns>
        public bool CheckSesionExists(Guid SessionID)
        {
            try
            {
                object cnt = dbManager["dbBELRONOResult"].ExecuteScalar(String.Format("select 1 from StudySession with (nolock) where StudySessionID='{0}'", SessionID));

                // The query selects a constant, so a non-null scalar means at least one matching
                // row was found.
                if (cnt == null)
                    return false;
                else
                    return true;
            }
            catch (Exception ex)
            {
                // Any database error is wrapped with a fixed message, and the original is kept as
                // the inner exception.
                throw new TracedException("Произошла ошибка при проверке наличия сессии.", ex);
            }
        }

        public void SaveSession(IStudySession session)
        {
            ParamMissedException.CheckParam(session, "session");
            // Writes the row through the adapter for its table; AcceptChanges then marks it
            // unchanged so a later save does not send the same changes again.
            dbManager["dbBELRONOResult"][((DataRow)session).Table].Update(((DataRow)session));

            ((DataRow)session).AcceptChanges();

            // Holds the lock on the buffered state dictionary while each state is written, so
            // other code that locks the same dictionary cannot change it mid-loop.
            lock (((NorlavexBELRONOResult.StudySessionRow)session).StudySessionStates)
            {
                foreach (KeyValuePair<int, byte[]> kv in ((NorlavexBELRONOResult.StudySessionRow)session).StudySessionStates)
                {
                    // Each key is a position and each value its state bytes, e.g. entry 3 is saved
                    // for position 3.
                    SetState(((NorlavexBELRONOResult.StudySessionRow)session).StudySessionID, kv.Key, kv.Value);
                }
            }
        }
        #endregion

        //Сброс сессии
        public void DeleteChildSession(Guid ParentStudySessionID)
        {
            try
            {
                // The delete runs inside a transaction so it is committed as a single unit.
                Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].BeginTransaction();
                Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].ExecuteNonQuery(
                    @"EXEC pr_DeleteChildSession @ParentStudySessionID ",
                    new TParamInfo("@ParentStudySessionID", ParentStudySessionID)
                );
                Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].CommitTransaction();
            }
            catch (Exception)
            {
                // Rolls back only if a transaction is still open, then throws a new Exception with
                // a fixed message in place of the original error.
                if (Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].InTransaction)
                {
                    Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].RollBackTransaction();
                }
                throw new Exception("Ошибка при попытке сброса сессии");
            }

        }

    }
}
