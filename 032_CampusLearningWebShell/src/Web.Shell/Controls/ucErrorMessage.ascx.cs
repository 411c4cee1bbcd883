/*
 * User control that shows an error text in a label and hides itself whenever the text is empty.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class Controls_ucErrorMessage : System.Web.UI.UserControl
{
    protected Image Image1;
    protected Label lbError;

    protected void Page_Load(object sender, EventArgs e)
    {
    }

    public String ErrorText
    {
        get
        {
            return lbError.Text;
        }
        set
        {
            lbError.Text = value;
            // Only an exact "" hides the control; null or whitespace text leaves it visible.
            if (value == "")
                this.Visible = false;
            else
                this.Visible = true;
        }
    }
}
