/*
 * Hosts a training product player. If the presenter has no player yet, the page either starts a
 * new session from the "TPID", "PersonalLessonID" and optional "psessionID" query values, or
 * resumes one from "sessionID". It then checks the session state, has the presenter create the
 * product control, and shows the virtual auditorium name. PlaceLearningProductControl adds a
 * product control to the page's container.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Campus.Learning.Web;
using Campus.Learning.Special;
using Campus.Learning.Scheduler.Common.Services;
using System.Web.Caching;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.LessonEnabledChecker;
using Campus.BaseEngine.Utils;
using System.Threading;




    public class LearningProduct : Campus.Learning.Web.BasePage<LearningProductPresenter>, ILearningProductPage
    {               
        protected HtmlGenericControl LearningProductContainer;
        protected Label lbAuditoriumTypeName;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                Master.Caption = Resources.rsStrings.LearningProduct_Title;
                Master.TopCaption = "";
                if (Presenter.player == null)
                {
                    if (Request.QueryString["TPID"] != null)
                    {
                        // The lesson-enabled checker is initialised before the product check and
                        // the new session.
                        Presenter.Controller.Services.GetService<ILessonEnabledChecker>().Initialize();
                        int TPId = Convert.ToInt32(Request.QueryString["TPID"]);
                        // PersonalLessonID is required: int.Parse throws on a missing or
                        // non-numeric value, and the error is shown in the master page.
                        int PersonalLessonId = int.Parse(Request.QueryString["PersonalLessonID"]);
                        // An absent psessionID yields a null Guid?; a present one must be a valid
                        // Guid string.
                        Guid? psessionID = Request.QueryString["psessionID"] == null ? null : (Guid?)new Guid(Request.QueryString["psessionID"]);

                        // The product check comes before InitializeNewSession, so if it throws, no
                        // new session is started.
                        Presenter.Controller.Services.GetService<Campus.Learning.Common.IProductChecker>().Check(TPId, PersonalLessonId);
                        Presenter.InitializeNewSession(TPId, PersonalLessonId, psessionID);
                    }
                    else if (Request.QueryString["sessionID"] != null)
                    {
                        Presenter.ContinueSession(new Guid(Request.QueryString["sessionID"].ToString()));
                    }
                }
                Presenter.CheckSessionState();
                Presenter.CreateTrainingProductControl();
                lbAuditoriumTypeName.Text = Presenter.GetVirtualAuditoryName();
            }
            catch (ThreadAbortException)
            {
                // Response.Redirect with the default end-response aborts the thread. Resetting the
                // abort keeps that from being reported as an error.
                Thread.ResetAbort();
            }
            catch (Exception ex)
            {
                AddErrorMessage(TExceptionTextBuilder.GetExceptionText(ex));
            }
        }

        public void PlaceLearningProductControl(Campus.Learning.Web.Controls.ILearningProductControl control)
        {
            // The null check runs before the cast, and the cast requires the control to also be a
            // WebControl.
            ParamMissedException.CheckParam((object)control, "PlaceLearningProductControl", "control");
            LearningProductContainer.Controls.Add((WebControl)control);
        }

        /// <summary>
        /// Exposes the page's ASP.NET Cache object through a public property.
        /// </summary>
        public Cache cashe
        {
            get
            {
                return Cache;
            }
        }

        #region IPage Members

        public override void AddErrorMessage(string Message)
        {
            Master.ErrorMessage = Message;
        }
        public BaseDesingPage Master
        {
            get { return (BaseDesingPage)base.Master; }
        }
        #endregion
    }
