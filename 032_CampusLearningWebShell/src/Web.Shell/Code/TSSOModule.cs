/*
 * Runs after ASP.NET authenticates a request and, when a cid query parameter is present, looks up
 * the signed-in user's study contract by user name and cid. Unauthenticated users and users
 * without a matching contract go to the forms login URL, and users with a contract go to
 * Login.aspx with the same query string. The Controller must already be stored in application
 * state under "Controller".
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.TableLoaders;
using Campus.BaseEngine.Utils.Settings;
using Campus.BaseEngine.DataManage;
using Campus.Learning.Web.Controls;
using Campus.Learning.Web.Shell.Code;
using Campus.Learning.Web;

namespace Campus.Learning.Web.Shell.Code
{
    public class TSSOModule : System.Web.IHttpModule
    {
        public void Init(System.Web.HttpApplication context)
        {
            context.PostAuthenticateRequest += new EventHandler(context_PostAuthenticateRequest);
            context.PostRequestHandlerExecute += new EventHandler(context_PostRequestHandlerExecute);
        }

        private void context_PostRequestHandlerExecute(object sender, EventArgs e)
        {
        }

        private void context_PostAuthenticateRequest(object sender, EventArgs e)
        {
            HttpApplication app = ((HttpApplication)sender);
            if (app.User == null)
                return; // unauthorised request
            if (app.Request.QueryString["cid"] == null)
                return; // we may get session by cid, but there's no any
                
            TController Controller = (TController)app.Context.Application["Controller"];
            
            
            // A User object can exist with an unauthenticated identity, so this check still sends
            // such requests to login.
            if ((app.User.Identity == null) || (!app.User.Identity.IsAuthenticated))
            {
                    // Redirect(string) ends the response by default, so the contract lookup below
                    // is not reached.
                    app.Response.Redirect(FormsAuthentication.LoginUrl);
            }

            // The contract loader comes from the controller's data-loader manager, indexed by the
            // StudyContract table of the progress register.
            IStudyContractLoader StudyContractLoader = (IStudyContractLoader)Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.StudyContract];
            IStudyContract studyContract = StudyContractLoader.GetContractBySSO(app.User.Identity.Name, app.Request.QueryString["cid"]);
            
            if (studyContract == null)
            {
                app.Response.Redirect(FormsAuthentication.LoginUrl);
            }
            // договор пользователя найден: его берет в сессию страница входа по тем же параметрам (cid, lessonid, tpid, studysessionid)
            if (!app.Request.Path.EndsWith("Login.aspx", StringComparison.OrdinalIgnoreCase))
                app.Response.Redirect("Login.aspx" + app.Request.Url.Query);
        }
     
        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
