/*
 * Shows any start-up error that Global stored, then decides between showing the login form and
 * redirecting. If the presenter hides the form and the request already carries a user, the "cid"
 * registration id is validated. On success the user is redirected to a product lesson, a session
 * or the start page; on failure, to the configured login page. Otherwise the login control's event
 * is wired to the presenter's CheckLogin, and the page exposes the control's fields to the
 * presenter through ILoginPage.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Campus.Learning.Web;
using Campus.Learning.Web.Shell.Controls;
using Campus.BaseEngine.Utils;
using Campus.Learning.Web.Controls;
using System.Web.UI.WebControls;
using System.Threading;



    public class Login : BasePage<LoginPresenter>, ILoginPage
    {
        protected ucLogin LoginControl;
        protected Label lbLoginError;

        #region Page
        protected void Page_Load(object sender, EventArgs e)
        {
            // Visibility is assigned again from the presenter on the next line, so the error text
            // stays while the form's visibility follows IsLoginCotnrolVisible.
            if (Application["ErrorMessage"] as string != null && Application["ErrorMessage"].ToString() != "")
            {
                LoginControl.Visible = false;
                lbLoginError.Text = Application["ErrorMessage"].ToString();
            }
            LoginControl.Visible = Presenter.IsLoginCotnrolVisible();
            if (!LoginControl.Visible && Context.User != null && Context.User.Identity != null)
            {
                // The query values pick the target. "lessonid" with "tpid" opens a product lesson
                // whose personal lesson id is resolved from lesson, product and "cid";
                // "studysessionid" resumes a session; otherwise the target is Default.aspx. For
                // ?lessonid=7&tpid=3&cid=12 the target is
                // LearningProduct.aspx?PersonalLessonID=<resolved id>&TPID=3. Each number goes
                // through Convert.ToInt32, so a non-numeric value throws.
                if (Presenter.CheckWebRegistrationID(Context.User.Identity.Name, Request.QueryString["cid"]))
                {
                    if (Request.QueryString["lessonid"] != null && Request.QueryString["tpid"] != null)
                        Response.Redirect(String.Format("LearningProduct.aspx?PersonalLessonID={0}&TPID={1}",
                            Presenter.GetPersonalLessonID(Convert.ToInt32(Request.QueryString["lessonid"]),
                                Convert.ToInt32(Request.QueryString["tpid"]), Convert.ToInt32(Request.QueryString["cid"])),
                                Request.QueryString["tpid"]));
                    else
                        if (Request.QueryString["studysessionid"] != null)
                            Response.Redirect(String.Format("LearningProduct.aspx?sessionID={0}", Request.QueryString["studysessionid"]));
                        else
                            Response.Redirect("Default.aspx");
                }
                else
                    Response.Redirect(SessionData.Controller.Services.GetService<Campus.BaseEngine.Utils.Settings.IConfigSettings>().GetStringItem("GlobalSettings", "LoginPage"));
            }

            // The handler is attached on every request, postbacks included, because handlers added
            // in code are not kept between requests.
            LoginControl.OnLogin += new EventHandler(LoginControl_OnLogin);
            Master.Caption = Resources.rsStrings.Login_FormLegend;
            Master.Description = (BrandHelper.UseSYDALORBrand) ? Resources.rsStrings.Login_Description : Resources.rsStrings.Login_Description_NoSYDALOR;
            Master.TopCaption = "";

            // The fields are cleared only on the first load, so posted values survive postbacks.
            if (!this.IsPostBack)
            {
                LoginControl.LastName = "";
                LoginControl.StudyGroup = "";
            }
            // The last-name field starts hidden on each load; AdditionalInfoNeeded shows it again.
            LoginControl.LastNameVisible = false;
        }

        private void LoginControl_OnLogin(object sender, EventArgs e)
        {
            try
            {
                // If either extra field already holds text, the last-name field is shown again
                // before the login check runs.
                if (LoginControl.LastName != "" || LoginControl.StudyGroup != "")
                    AdditionalInfoNeeded();

                Presenter.CheckLogin();
            }
            catch (ThreadAbortException)
            {
                // A ThreadAbortException, such as Response.Redirect throws, is reset rather than
                // shown as an error.
                Thread.ResetAbort();
            }
            catch (Exception ex)
            {
                AddErrorMessage(TExceptionTextBuilder.GetExceptionText(ex));
            }
        }
        #endregion

        #region ILoginPage Members
        /// <summary>
        /// A member named Login cannot be declared directly in class Login, so this property is
        /// implemented explicitly.
        /// </summary>
        string ILoginPage.Login
        {

            get
            {
                return LoginControl.Login;
            }
            set
            {
                LoginControl.Login = value;
            }
        }
        #endregion

        #region IPage Members

        public override void AddErrorMessage(string Message)
        {
            lbLoginError.Text = Message;
        }

        #endregion

        #region ILoginCashpoint Members

        public void AdditionalInfoNeeded()
        {
            LoginControl.LastNameVisible = true;
        }

        public string LastName
        {
            get
            {
                return LoginControl.LastName;
            }
            set
            {
                LoginControl.LastName = value;
            }
        }

        public string StudyGroup
        {
            get
            {
                return LoginControl.StudyGroup;
            }
            set
            {
                LoginControl.StudyGroup = value;
            }
        }

        public Campus.Learning.Common.Data.IStudyContract[] StudyContracts
        {
            get
            {
                return LoginControl.StudyContracts;
            }
            set
            {
                LoginControl.StudyContracts = value;
            }
        }

        /// <summary>
        /// Read-only: the contract id is whatever the login control reports as selected.
        /// </summary>
        public string StudyContractID
        {
            get
            {
                return LoginControl.StudyContractID;
            }
        }

        #endregion

        public BaseDesingPage Master
        {
            get { return (BaseDesingPage)base.Master; }
        }


    }
