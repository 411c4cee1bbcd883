/*
 * Contract for the learning result page, which receives a study session together with the renderer
 * used to present that session's result.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Campus.Learning.Common;
using Campus.BaseEngine.MetaData;
using Campus.BaseEngine.MetaData.Controls;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.DataAccess;
using Campus.Learning.Common.Data;
using Campus.Learning.Web;

public interface ILearningResult : IPage
{
    void SetSession(IStudySession session, ISessionResultRenderer renderer);
}
