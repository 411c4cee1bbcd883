/*
 * Returns one extra binary item attached to a study session's learning product. The session is
 * looked up by ID and must belong to the current user's study contract. A player is then created
 * for it, the session's product is loaded, and the player is asked for the item by ID.
 */
using System;
using System.Web;
using Campus.Learning.Common;
using Campus.BaseEngine.Utils;
using Campus.Learning.Web;

/// <summary>
/// Представитель для загрузки бинарного поля из базы данных.
/// </summary>
public class GetBlobPresenter : Presenter<IGetBlobPage>
{
    public TWebResource GetBlobData(string blobid, Guid SessionID)
    {
        Campus.Learning.Common.Data.IStudySession session = Controller.Services.GetService<Campus.Learning.Common.TableLoaders.IStudySessionLoader>().GetStudySession(SessionID);
        if (session == null)
        {
            throw new TracedException("Сессия с ид '{0}' не найдена.", SessionID);
        }

        // A request for a session that belongs to another contract ends here with an exception.
        if (session.StudyContractID != Page.SessionData.CurrentStudyContract.StudyContractID)
        {
            throw new TracedException("Сессия относится к другому пользователю.");
        }

        IAbstractFactory Factory = Controller.Services.GetService<IAbstractFactory>();
        ILearningProductPlayer player = Factory.LoadLearningProductPlayer(session);

        // The product is loaded after the player is created and before the player is asked for
        // data.
        Controller.Services.GetService<TInternalProductLoader>().LoadProduct(session.PersonalLesson, session.TrainingProduct);

        object blob = player.GetAdditionalData(blobid);
        if (blob is TWebResource)
        {
            return (TWebResource)blob;
        }
        else
        {
            // A result that is not a TWebResource is wrapped as raw bytes; a null result gives a
            // resource with null Content.
            return new TWebResource() { Content = (byte[])blob };
        }
    }
}
