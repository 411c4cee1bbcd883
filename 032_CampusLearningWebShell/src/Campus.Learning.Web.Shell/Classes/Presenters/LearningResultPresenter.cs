/*
 * LearningResultPresenter.cs
 * Обработка событий и управление для LearningResult.aspx (основное представление для плеера)
 */

using System;

using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using System.Web;
using Campus.BaseEngine.DataManage;
using System.Web.UI;
using Campus.BaseEngine.Utils;

/// <summary>
/// Класс, отвечающий за функции общей обработки событий LearningResult.aspx (основного результатов)
/// </summary>
public class LearningResultPresenter : Campus.Learning.Web.Presenter<ILearningResult>
{
    #region Свойства
    
    #endregion

    #region Методы

    /// <summary>
    /// The stored session is loaded and checked: it must exist, belong to the current contract, and
    /// already be finished. The product content for it is then loaded, and the page receives the
    /// session together with a renderer chosen by the abstract factory.
    /// </summary>
    public void ShowResult(Guid SessionID)
    {
        try 
	    {	
            var session = Controller.Services.GetService<Campus.Learning.Common.TableLoaders.IStudySessionLoader>().GetStudySession(SessionID);
            
            if (session == null)
                throw new TracedException(Resources.rsStrings.LearningProduct_SessionNotFoundError, SessionID);
            if (session.StudyContractID != Page.SessionData.CurrentStudyContract.StudyContractID)
                throw new TracedException(Resources.rsStrings.LearningProduct_SessionWrongUser);
            if (session.StudySessionStatus != EStudySessionStatus.Finished)
                throw new TracedException(Resources.rsStrings.LearningResult_SessionNotFinished);

            // A finished session without a mark kind is finished again and saved before it is
            // rendered, so the result view has a mark to show.
            if (session.MarkKind == null)
            {
                session.Finish();
                Controller.Services.GetService<Campus.Learning.Common.TableLoaders.IStudySessionLoader>().SaveSession(session);
            }

            var loader = this.Controller.Services.GetService<Campus.Learning.Common.TInternalProductLoader>();
            loader.LoadProduct(session.PersonalLesson, session.TrainingProduct);


            var renderer = Controller.Services.GetService<Campus.Learning.Common.IAbstractFactory>().GetSessionResultRenderer(session);
            Page.SetSession(session, renderer);
	    }
	    catch (Exception e)
	    {
            // Any failure, including the checks above, shows only the exception message on the
            // page instead of propagating.
            Page.AddErrorMessage(e.Message);
	    }
    }

   #endregion


}
