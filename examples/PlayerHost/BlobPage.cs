using System;
using System.Web;
using System.Web.UI;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.TableLoaders;

namespace PlayerHost
{
    /// <summary>
    /// getblob.aspx?sessionid=&amp;id=: дополнительные данные плеера сессии (документ рабочего учебника, шаблоны), как
    /// их отдает веб-оболочка (032 getblob, GetBlobPresenter).
    /// </summary>
    public class BlobPage : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            var controller = (TController)Application["Controller"];
            IStudySession session = controller.Services.GetService<IStudySessionLoader>().GetStudySession(new Guid(Request.QueryString["sessionid"]));
            if (session == null || session.StudyContractID != (string)Session["CurrentStudyContract"])
                throw new HttpException(403, "Сессия относится к другому пользователю.");
            ILearningProductPlayer player = controller.Services.GetService<IAbstractFactory>().LoadLearningProductPlayer(session);
            controller.Services.GetService<TInternalProductLoader>().LoadProduct(session.PersonalLesson, session.TrainingProduct);
            object blob = player.GetAdditionalData(Request.QueryString["id"]);
            if (blob == null)
            {
                Response.StatusCode = 404; // у плеера нет данных с таким ид
                return;
            }
            var data = blob as TWebResource ?? new TWebResource { Content = (byte[])blob };
            if (!string.IsNullOrEmpty(data.ContentType))
                Response.ContentType = data.ContentType;
            if (!string.IsNullOrEmpty(data.FileName))
                Response.AppendHeader("Content-Disposition", "attachment; filename*=UTF-8''" + HttpUtility.UrlEncode(data.FileName));
            Response.BinaryWrite(data.Content);
        }
    }
}
