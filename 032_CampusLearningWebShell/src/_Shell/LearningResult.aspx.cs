/*
 * Shows the result of a study session identified by the "sessionID" query value, which the
 * presenter's ShowResult receives. SetSession passes a session and its result renderer into the
 * session-result user control. Helper methods read the "MajorURL" address and the
 * UploadResultNotificationLessonSubKindTP pairs from the controller's IConfigSettings service.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Campus.BaseEngine.Utils.Settings;
using Campus.Learning.Common.Data;



    public class LearningResult : Campus.Learning.Web.BasePage<LearningResultPresenter>, ILearningResult
    {
        protected Controls_ucSessionResult SessionResult;
        protected Panel plResult;

        protected void Page_Load(object sender, EventArgs e)
        {
            this.Master.Caption = Resources.rsStrings.LearningResult_Title;
            try
            {
                // A missing or malformed sessionID throws here, and only the exception message
                // appears in the master page.
                Guid sessionID = new Guid(Request.QueryString["sessionID"].ToString());
                Presenter.ShowResult(sessionID);
            }
            catch (Exception ex)
            {
                this.AddErrorMessage(ex.Message);
            }
        }
        #region IPage Members

        public override void AddErrorMessage(string Message)
        {
            Master.ErrorMessage = Message;
        }

        #endregion


        public void SetSession(IStudySession session, Campus.Learning.Common.ISessionResultRenderer renderer)
        {
            SessionResult.InitSession(session, renderer);
        }
        public bool LicMode = true;


        /// <summary>
        /// Получение пути к Большаку 
        /// </summary>
        /// <returns></returns>
        protected string GetMajorURL()
        {
            var service = Presenter.Controller.Services.GetService<IConfigSettings>();
            return service.GetStringItem("GlobalSettings", "MajorURL");
        }

        /// <summary>
        /// The setting is a semicolon-separated list of comma-separated integers, so "3,10;5,12"
        /// becomes [[3,10],[5,12]]. An entry without a comma or with a non-number throws, and
        /// values after the second in an entry are ignored. The sessionID parse on entry also
        /// throws for a bad id.
        /// </summary>
        protected int[][] GetLskTpUploadNotificationPairs()
        {
            Guid sessionID = new Guid(Request.QueryString["sessionID"].ToString());

            var service = Presenter.Controller.Services.GetService<IConfigSettings>();
            var item = service.GetStringItem("GlobalSettings", "UploadResultNotificationLessonSubKindTP");

            var items = item.Split(';');
            var pair = items.Select(x => new int[] { Int32.Parse(x.Split(',')[0]), Int32.Parse(x.Split(',')[1]) }).ToArray();
            return pair;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Pre-render parses sessionID again, so a bad id throws here as well, outside the
            // Page_Load catch, and then loads the study session through IStudySessionLoader.
            Guid sessionID = new Guid(Request.QueryString["sessionID"].ToString());
            var service = Presenter.Controller.Services.GetService<Campus.Learning.Common.TableLoaders.IStudySessionLoader>();
            var session = service.GetStudySession(sessionID);
            
        }

        /// <summary>
        /// Always false for this page.
        /// </summary>
        public bool ProductChecking
        {
            get { return false; }
        }

        public BaseDesingPage Master
        {
            get { return (BaseDesingPage)base.Master; }
        }
    }
