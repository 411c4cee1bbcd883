/*
 * Gate page for the IUP check. On load, IUPChecker checks the current study contract, and when the
 * check passes the student is redirected to Default.aspx. Otherwise the page stays, and GetIUPLink
 * supplies the link returned by the checker for that contract.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.Learning.Common;
using Campus.Learning.Web;
using Campus.Learning.Common.Data;

namespace Campus.Learning.Web.Shell
{
    public class IUPRequired : BasePage<IUPRequaredPresenter>, IPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {            
            Master.TopCaption = "";
            IUPChecker iupChecker = new IUPChecker(SessionData.Controller);
            // A true result means this page is not needed, so the student goes to the start page.
            if (iupChecker.CheckIUP(SessionData.CurrentStudyContract.StudyContractID))
            {
                Response.Redirect("Default.aspx");
            }                        
        }

        #region IPage Members

        public override void AddErrorMessage(string Message)
        {
        }

        #endregion

        /// <summary>
        /// Builds a new checker on each call against the session's controller and returns its link
        /// for the current contract.
        /// </summary>
        protected string GetIUPLink()
        {
            IUPChecker iupChecker = new IUPChecker(SessionData.Controller);
            return iupChecker.GetIUPLink(SessionData.CurrentStudyContract.StudyContractID);            
        }

        public BaseDesingPage Master
        {
            get { return (BaseDesingPage)base.Master; }
        }
    }
}
