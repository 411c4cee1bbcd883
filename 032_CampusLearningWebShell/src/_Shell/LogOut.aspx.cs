/*
 * Logs the user out: sets the caption, clears and abandons the ASP.NET session, and signs out of
 * forms authentication.
 */
using System;
using System.Web.Security;
using System.Web;



    public class LogOut : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Master.Caption = "Выход";
            Master.TopCaption = "";
            Session.Clear();
            Session.Abandon();
            FormsAuthentication.SignOut();
        }

        public BaseDesingPage Master
        {
            get { return (BaseDesingPage)base.Master; }
        }
}
