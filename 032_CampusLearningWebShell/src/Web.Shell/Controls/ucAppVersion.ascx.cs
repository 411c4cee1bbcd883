/*
 * User control that holds version strings in public fields for its markup to show; its code-behind
 * does no work, and Page_Load is empty.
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

public class Controls_ucAppVersion : System.Web.UI.UserControl
{
    public String BelroNoVersion;
    public String dbProgressRegisterVersion;
    public String dbCatalogVersion;
    public String dbBELRONOResultVersion;

    protected Localize Localize1;
    protected Localize Localize2;

    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
