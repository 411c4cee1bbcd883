/*
 * Displays version information. The page sets its caption and exposes four version strings that
 * the presenter can fill through the BelroNoVersionPage interface. Each property simply forwards
 * to the embedded Controls_ucAppVersion user control, which holds and renders the values.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Web;
using Campus.Learning.Web.Controls;

    public class BelroNoVersion : BasePage<BelroNoVersionPresenter>, BelroNoVersionPage
    {
        protected Controls_ucAppVersion AppVersionControl;

        protected void Page_Load(object sender, EventArgs e)
        {
            ((BaseDesingPage)Master).Caption = "Информация о версии";
        }

        /// <summary>
        /// Implemented explicitly, so this value is reachable only through the BelroNoVersionPage
        /// interface. The three database version properties below are public.
        /// </summary>
        string BelroNoVersionPage.BelroNoVersion
        {
            get
            {
                return AppVersionControl.BelroNoVersion;
            }
            set
            {
                AppVersionControl.BelroNoVersion = value;
            }
        }

        public string dbProgressRegisterVersion
        {
            get
            {
                return AppVersionControl.dbProgressRegisterVersion;
            }
            set
            {
                AppVersionControl.dbProgressRegisterVersion = value;
            }
        }

        public string dbCatalogVersion
        {
            get
            {
                return AppVersionControl.dbCatalogVersion;
            }
            set
            {
                AppVersionControl.dbCatalogVersion = value;
            }
        }

        public string dbBELRONOResultVersion
        {
            get
            {
                return AppVersionControl.dbBELRONOResultVersion;
            }
            set
            {
                AppVersionControl.dbBELRONOResultVersion = value;
            }
        }

        /// <summary>
        /// Errors appear in the master page's error area.
        /// </summary>
        public override void AddErrorMessage(string Message)
        {
            ((BaseDesingPage)Master).ErrorMessage = Message;
        }
    }
