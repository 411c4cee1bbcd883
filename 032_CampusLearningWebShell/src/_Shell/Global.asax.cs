/*
 * Application lifecycle handlers for the web shell. On start it builds the main TController and
 * registers an HTML-to-image converter whose cache root comes from configuration. It also stores a
 * scheduler controller that pages read from application state. A start-up failure leaves a message
 * in Application["ErrorMessage"], which the login page displays, and is rethrown. Session end
 * clears session data and unlinks study sessions from their training products; application end
 * releases a special service in WSClient mode.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Campus.Learning.Common;

namespace Campus.Learning.Web.Shell
{
    public class Global : System.Web.HttpApplication
    {

        #region ErrorHandling
        protected void Application_Start(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.TraceInformation("--------------------Приложение запущено.");
            try
            {
                InitController();
            }
            catch (Exception ex)
            {
                // The message is stored before rethrowing, so the login page can show it in place
                // of the login form.
                Application["ErrorMessage"] = "При инициализации программы произошла ошибка. " + Campus.BaseEngine.Utils.TExceptionTextBuilder.GetExceptionText(ex);
                Application["Controller"] = null;
                throw;
            }
        }

        private void InitController()
        {
            // The controller is stored first and then initialised, all inside a lock on the
            // application state object.
            lock (Application)
            {
                Application["Controller"] = new TController();
                TController _controller = (TController)Application["Controller"];
                _controller.ApplicationBasePath = HttpContext.Current.Server.MapPath("~/");
                // Initialize runs before the service calls below, which read the
                // "RootHtmlToImageCache" setting through the controller's IConfigSettings service.
                _controller.Initialize();
                _controller.Services.RegisterService(typeof(Campus.Learning.UniversalPlayer.HtmlToImage.IHtmlToImageConverter),
                    new Campus.Learning.UniversalPlayer.HtmlToImage.HtmlToImageConverter(_controller.Services.GetService<Campus.BaseEngine.Utils.Settings.IConfigSettings>().GetStringItem("GlobalSettings", "RootHtmlToImageCache")));
                // The scheduler controller gets the same application root path; ModuleReport binds
                // its report container to this instance.
                Application["ScheduleController"] = new Campus.Learning.Scheduler.Common.TController(_controller.ApplicationBasePath);
            }
        }
        protected void Session_Start(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.TraceInformation("--------------------Сессия открыта.");
            if (Application["Controller"] == null)
            {
        }
        }
        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
        }
        protected void Application_AuthenticateRequest(Object sender, EventArgs e)
        {
        }
        protected void Application_Error(Object sender, EventArgs e)
        {
            if (Server.GetLastError() != null)
                System.Diagnostics.Trace.TraceError("Ошибка приложения: " + Server.GetLastError().ToString());
        }
        protected void Session_End(Object sender, EventArgs e)
        {
            System.Diagnostics.Trace.TraceInformation("--------------------Сессия закрыта.");

            // A session-data wrapper is built over the ending session, so its contents can be
            // cleared and its study sessions released.
            TSessionData SessionData = new TSessionData(Session, Application);
            if (SessionData != null)
            {
                SessionData.Clear();
                // For each study session in the session's result set, the link between its
                // training product and the session is removed through the product content
                // controller.
                foreach (Campus.Learning.Common.Data.IStudySession studySession in SessionData.SessionBelroNoResult.StudySession)
                {
                    SessionData.ProductContentController.RemoveLinkFromProduct(studySession.TrainingProduct, studySession);
                }
            }
        }

        protected void Application_End(Object sender, EventArgs e)
        {
            System.Diagnostics.Trace.TraceInformation("--------------------Приложение закрывается.");

            var controller = ((Campus.Learning.Common.TController)Application["Controller"]);
            // Only in WSClient mode does shutdown do extra work. The IRowSpecial service is
            // unregistered first, then disposed, and the CLB is cleared.
            if (controller.workMode == EWorkMode.WSClient)
            {
                IDisposable ro = (IDisposable)controller.Services.GetService<Campus.Learning.Special.IRowSpecial>();
                controller.Services.UnRegisterService(typeof(Campus.Learning.Special.IRowSpecial));
                ro.Dispose();
                controller.ClearCLB();
            }
        }
        #endregion


    }
}
