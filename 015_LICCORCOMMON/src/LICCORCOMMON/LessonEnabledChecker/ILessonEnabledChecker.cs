/*
 * Decides how personal lessons may be taken: lesson subkinds are first registered with a process
 * politic through AddLessonSubKind and finished with Initialize. After that, CheckLesson,
 * GetPolitic and GetLessonState answer per contract.
 */
using System.Data;
using Campus.Learning.Common.Data;
using Campus.BaseEngine.Interfaces;

namespace Campus.Learning.Common.LessonEnabledChecker
{
    public interface ILessonEnabledChecker
    {
        void CheckLesson( IPersonalLesson personalLesson , string StudyContractID , int LessonSubkindID, int TPID );
        void AddLessonSubKind( int LessonSubKindID , ELessonProcessPolitic Politic );
        
        SLessonState GetLessonState( DataRow LessonRow , string StudyContractID );

        ELessonProcessPolitic GetPolitic(string StudyContractID, int LessonSubkindID, int TPID);

        /// <summary>
        /// Надо вызывать после всех регистраций
        /// </summary>
        void Initialize();
    }

    /// <summary>
    /// Returned by GetLessonState for a lesson row: the state name, whether entry and continuation
    /// are allowed, and the session ID as a string.
    /// </summary>
    public struct SLessonState
    {
        public string StateName;
        public bool IsEnabled;
        public bool IsContinueEnabled;
        public string StudySessionID;
    }
}
