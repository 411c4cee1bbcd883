/*
 * Player bound to one study session: callers drive it with Start and Finish, may call CheckSession
 * on it, and get completion through OnLearningFinished with FinishSessionArgs.
 */
using System;
using Campus.Learning.Common.Data;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.MetaData;
using Campus.BaseEngine.MetaData.Controls;

namespace Campus.Learning.Common
{
    public interface ILearningProductPlayer
    {
        IController Controller { get; }
        IStudySession StudySession { get; }

        void Start();
        void Finish();
        object GetAdditionalData( string AdditionalDataID );
        void CheckSession();
        event EventHandler<FinishSessionArgs> OnLearningFinished;
    }
}
