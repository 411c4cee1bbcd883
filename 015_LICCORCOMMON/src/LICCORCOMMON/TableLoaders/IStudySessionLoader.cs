/*
 * Reads and saves study sessions: it lists finished and unfinished sessions per contract, fetches
 * one by GUID, and persists one with SaveSession. Sessions can form parent-child pairs:
 * SaveDoublePlayerMap records a pair, GetParentStudySessionID may return null, and
 * GetChildStudySessions and DeleteChildSession work from the parent side.
 */
using System;
using System.Collections.Generic;
using Campus.BaseEngine.DataManage;
using Campus.Learning.Common.Data;
using Campus.BaseEngine.MetaData;

namespace Campus.Learning.Common.TableLoaders
{
    public interface IStudySessionLoader
    {
        IStudySession[] GetUnFinishedForContract( IStudyContract Contract  );
        IStudySession[] GetFinishedForContract(IStudyContract Contract);
        List<int> GetTPLessonList(int StudyContractID, int TechnologyID);
        /// <summary>
        /// Returns a Guid for a contract and lesson subkind, not a yes/no flag.
        /// </summary>
        Guid GetAllowLessonAccess_CreativeReportID(int StudyContractID, int LessonSubKindID);

        Guid? GetParentStudySessionID(Guid StudySessionID);

        IStudySession[] GetChildStudySessions(Guid ParentStudySessionID);
        void SaveDoublePlayerMap(Guid ParentStudySessionID, Guid ChildStudySessionID);
        
        /// <summary>
        /// Последние состояние из собственной сессиии
        /// </summary>
        byte[] GetState(Guid StudySessionID, int Position);

        /// <summary>
        /// Последнее состояние из встроенного проигрывателя
        /// </summary>
        byte[] GetStateOtherSession(Guid StudySessionID, int Position);

        IStudySession GetStudySession( Guid StudySessionID );

        /// <summary>
        /// Checks that a session exists by ID without loading it through GetStudySession.
        /// </summary>
        bool CheckSesionExists(Guid SessionID);

        void SaveSession( IStudySession session );

        void DeleteChildSession(Guid ParentStudySessionID);
    }
}
