/*
 * One study session under a contract in a training product, carrying timing, room, completion,
 * status and mark, plus linked lesson, product, contract and mark-kind objects. Player state is
 * written and read as byte arrays keyed by an integer position through SetState and GetState.
 * Finish and the onFinish event sit side by side for ending the session.
 */
using System;
using Campus.Catalog.Converter.Common.Data;

namespace Campus.Learning.Common.Data
{
    public interface IStudySession
    {
        /// <summary>
        /// Completion percent; it can be unset, which IsProcCompleteNull reports.
        /// </summary>
        int ProcComplete { get; set; }
        string RoomNumber { get; set; }
        DateTime StartTime { get; set; }
        DateTime LimitTime { get; set; }
        DateTime EndTime { get; set; }
        string StudyContractID { get; set; }
        Guid StudySessionID { get; set; }
        int StudySessionStatusID { get; set; }
        /// <summary>
        /// Status is exposed twice: as the raw StudySessionStatusID and as the EStudySessionStatus
        /// enum.
        /// </summary>
        EStudySessionStatus StudySessionStatus { get; set; }
        int TPID { get; set; }
        string TPCode { get; }
        string TPNameNII { get; }
        int MarkKindID { get; set; }
        IPersonalLesson PersonalLesson { get; }
        ITrainingProduct TrainingProduct { get; set; }
        IStudyContract StudyContract { get; set; }
        IMarkKind MarkKind { get; set; }
        string MarkKindName { get; }
        int LessonID { get; set; }
        int MarkSourceID { get; set; }
        int LessonSubKindID { get; set; }
        int PlayerTypeID { get; set; }


        void Finish();
        event EventHandler onFinish;

        void SetState( int Position , byte[] StateData );
        byte[] GetState( int Position );
        bool IsProcCompleteNull();
        void ClearData();


        string GetProductDescription();
        string GetProductDescription( string splitter );
        string GetMarkKindName();
        bool IsPlayerTypeIDNull();
    }
}
