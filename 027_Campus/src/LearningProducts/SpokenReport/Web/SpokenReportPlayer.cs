/*
 * Runs a spoken-report study session for the front end. Start marks the session online and saves
 * it. Finish marks the session complete, removes the per-work state entries, and raises
 * OnLearningFinished.
 */
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.TableLoaders;
using System;
using System.Linq;

namespace Campus.Learning.SpokenReport
{
    /// <summary>
    /// Плеер устного отчёта для фронт-офиса комбата.
    /// </summary>
    public class SpokenReportPlayer : ILearningProductPlayer
    {
        public IController Controller { get; private set; }
        public IStudySession StudySession { get; private set; }

        /// <summary>
        /// Both arguments must be non-null; the checks run before either property is set.
        /// </summary>
        public SpokenReportPlayer(IStudySession studySession, IController controller)
        {
            if (controller == null)
                throw new ArgumentNullException("controller");
            if (studySession == null)
                throw new ArgumentNullException("studySession");

            Controller = controller;
            StudySession = studySession;
        }

        public void Start()
        {
            StudySession.StudySessionStatus = EStudySessionStatus.sssOnLine;
            Controller.Services.GetService<IStudySessionLoader>().SaveSession(StudySession);
        }

        /// <summary>
        /// Окончание прохождения курса.
        /// </summary>
        public void Finish()
        {
            StudySession.ProcComplete = 100;

            // Keys from WORKID_START_POSITION upward hold the per-work state. They are copied into
            // an array first, so the removal below does not change the collection while it is
            // being enumerated.
            var keysToDelete = ((NorlavexBELRONOResult.StudySessionRow)StudySession).StudySessionStates
                .Where(st => st.Key >= SessionWorkLoader.WORKID_START_POSITION)
                .Select(st => st.Key)
                .ToArray();

            Array.ForEach(keysToDelete, k => ((NorlavexBELRONOResult.StudySessionRow)StudySession).StudySessionStates.Remove(k));

            // The event is raised with null arguments, so handlers must not rely on
            // FinishSessionArgs.
            if (OnLearningFinished != null)
                OnLearningFinished(this, null);
        }

        /// <summary>
        /// This player supports neither additional data nor session checks, and both methods always
        /// throw NotSupportedException.
        /// </summary>
        public object GetAdditionalData(string AdditionalDataID)
        {
            throw new NotSupportedException();
        }

        public void CheckSession()
        {
            throw new NotSupportedException();
        }

        public event EventHandler<FinishSessionArgs> OnLearningFinished;

    }
}
