/*
 * Exposes study session operations as an ASMX web service. Clients can fetch product content, read
 * and write session state by position, query the status, and finish a session. Every web method
 * resolves the session through GetStudySession, which uses the loader service from the lazily
 * built SessionData. State uploads arrive as a file in the server temp folder: the bytes are
 * stored and the file is deleted. Finishing runs either synchronously or on a thread pool worker.
 */
using System;
using System.Data;

using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;

using System.IO;


using Campus.Learning.Common;



using Campus.Learning.Common.Data;
using Campus.Learning.Common.TableLoaders;
using System.Threading;
using Campus.Catalog.Converter.Common.Data;
using System.Diagnostics;
using Campus.Learning.Scheduler.Common;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.DataManage;

/// <summary>
/// Сводное описание для StudySession
/// </summary>
[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
public class StudySession : System.Web.Services.WebService {


    /// <summary>
    /// Cached for this service instance and created on first access of SessionData.
    /// </summary>
    private TSessionData _SessionData;
    public TSessionData SessionData {
        get {
            if (this._SessionData == null) {
                // Built from the ASP.NET Session and Application objects; every controller service
                // used below is reached through this object.
                this._SessionData = new TSessionData(Session, Application);
            }
            return this._SessionData;
        }
    }

    public StudySession() {
    }

    [WebMethod]
    public byte[] GetProductData(Guid StudySessionID)
    {
        IStudySession studySession = GetStudySession(StudySessionID);
        // Returns the product's Content cast to a byte array, with no conversion.
        return (byte[])studySession.TrainingProduct.Content;
    }

    [WebMethod]
    public byte[] GetStudySessionState(Guid StudySessionID, int Position)
    {
        IStudySession studySession = GetStudySession(StudySessionID);
        // Position selects which stored state block GetState returns.
        return studySession.GetState(Position);
    }

    [WebMethod]
    public void SetStudySessionState(Guid StudySessionID, int Position, string StateData)
    {
        IStudySession studySession = GetStudySession(StudySessionID);
        StateData = Path.Combine(Path.GetTempPath(), Path.GetFileName(StateData)); // файл состояния - только во временной папке сервера
        // The status check happens inside the lock, so a session that is already finished is not
        // given new state by this method.
        lock (studySession) {
            if (studySession.StudySessionStatus == EStudySessionStatus.Finished) {
                throw new TracedException("Сессия находится не в правильном статусе.");
            }
            // The file is read before it is deleted; if reading throws, the file stays and nothing
            // is saved.
            studySession.SetState(Position, File.ReadAllBytes(StateData));
            try
            {
                // A failed delete is ignored so that the state already set is still saved.
                File.Delete(StateData);
            }
            catch { }
            this.SessionData.Controller.Services.GetService<IStudySessionLoader>().SaveSession(studySession);
        }

    }

    public IStudySession GetStudySession(Guid StudySessionID)
    {
        // A null result from the loader becomes an exception carrying the ID, so callers never
        // receive null.
        IStudySessionLoader loader = SessionData.Controller.Services.GetService<IStudySessionLoader>();
        IStudySession studySession = loader.GetStudySession(StudySessionID);
        if (studySession == null)
        {
            throw new TracedException(Resources.rsMessages.SessionNotFound, StudySessionID);
        }
        return studySession;
    }

    [WebMethod]
    public EStudySessionStatus GetStudySessionStatus(Guid StudySessionID)
    {
        IStudySession studySession = GetStudySession(StudySessionID);
        return studySession.StudySessionStatus;
    }



    [WebMethod]
    public void FinishStudySessionByID(Guid StudySessionID)
    {
        try
        {
            IStudySession studySession = GetStudySession(StudySessionID);
            // Only Active sessions can be finished; any other status throws.
            if (studySession.StudySessionStatus != EStudySessionStatus.Active)
            {
                throw new TracedException("Сессия находится не в правильном статусе.");
            }
            IAbstractFactory factory = SessionData.Controller.Services.GetService<IAbstractFactory>();
            ILearningProductPlayer player = factory.LoadLearningProductPlayer(studySession);

            // The product row is fetched by TPID through the TrainingProduct table loader and then
            // loaded into the personal lesson before the player runs.
            ITrainingProduct product = (ITrainingProduct)SessionData.Controller.Services.GetService<IDataLoadersManager>()[SessionData.Controller.dsProgressRegister.TrainingProduct].GetItem<DataRow>(player.StudySession.TPID);
            SessionData.Controller.Services.GetService<TInternalProductLoader>().LoadProduct(player.StudySession.PersonalLesson, product);

            // Start and then Finish run in this order before the session is saved.
            player.Start();
            player.Finish();

            SessionData.Controller.Services.GetService<IStudySessionLoader>().SaveSession(studySession);
        }
        catch (Exception e)
        {
            // The error is traced and then rethrown to the web caller.
            Trace.TraceError(e.ToString());
            throw e;
        }
    }





    [WebMethod]
    public void FinishStudySession(Guid StudySessionID, int Position, string StateData)
    {
        IStudySession session = GetStudySession(StudySessionID);
        if (session.StudySessionStatus != EStudySessionStatus.Active)
        {
            throw new TracedException("Сессия находится не в правильном статусе.");
        }
        // When StateData is empty, no state is set and the session finishes with its existing
        // state.
        if(StateData!="")
            session.SetState(Position, File.ReadAllBytes(Path.Combine(Path.GetTempPath(), Path.GetFileName(StateData))));
        // Both services are resolved on the request thread and captured by the delegate below.
        IAbstractFactory factory = SessionData.Controller.Services.GetService<IAbstractFactory>();
        IStudySessionLoader loader = SessionData.Controller.Services.GetService<IStudySessionLoader>();
        // Returns at once; finishing and saving happen later on a pool thread, and failures there
        // are only traced. Unlike FinishStudySessionByID, Start is not called here.
        ThreadPool.QueueUserWorkItem(delegate(object state)
        {
            try
            {
                ILearningProductPlayer player = factory.LoadLearningProductPlayer(session);
                player.Finish();
                loader.SaveSession(session);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }
        });
    }
}
