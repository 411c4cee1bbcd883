/*
    Campus 2.0.
    * Модуль: Кафедра.
    * Дата: 26.11.2007.
    * Краткое описание:  Основной х.cs-файл Admin/Default.aspx страницы.
*/
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// Admin page with a login panel and a configuration panel; button clicks are passed on to
/// AdminPresenter, which calls back through the IAdminPage members.
/// </summary>
public class admin_Default : Campus.Learning.Web.BasePage<Campus.Learning.Web.AdminPresenter>, IAdminPage
{
    protected HtmlHead Head1;
    protected HtmlForm form1;
    protected Controls_ucErrorMessage ErrorMessage;
    protected HtmlGenericControl dvLogin;
    protected TextBox txtLogin;
    protected TextBox txtPassword;
    protected Button btLogin;
    protected HtmlGenericControl dvConfig;
    protected TextBox txtFTPServer;
    protected TextBox txtFTPLogin;
    protected TextBox txtFTPPassword;
    protected TextBox txtdbProgressRegister;
    protected TextBox txtdbCatalog;
    protected TextBox txtdbBELRONOResult;
    protected TextBox txtdbScormPlayer;
    protected Button btSave;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The error control is hidden on every load and shown again only when AddErrorMessage is
        // called during the request.
        ErrorMessage.Visible = false;
    }

    public override void AddErrorMessage(string Message)
    {
        ErrorMessage.Visible = true;
        ErrorMessage.ErrorText = Message;
    }


    #region IAdminPage Members

    public string Login
    {
        get { return txtLogin.Text; }
        set { txtLogin.Text = value; }
    }

    public string Password
    {
        get { return txtPassword.Text; }
        set { txtPassword.Text = value; }
    }

    /// <summary>
    /// Shows the configuration panel and hides the login panel; ShowLogin does the reverse, so only
    /// one of them is visible.
    /// </summary>
    public void ShowConfig()
    {
        dvConfig.Visible = true;
        dvLogin.Visible = false;
    }

    public void ShowLogin()
    {
        dvConfig.Visible = false;
        dvLogin.Visible = true;
    }

    #endregion

    protected void btLogin_Click(object sender, EventArgs e)
    {
        Presenter.CheckLogin(Login, Password);
    }

    protected void btSave_Click(object sender, EventArgs e)
    {
        // Nothing is saved unless the presenter reports an admin as logged in, even when the form
        // was posted.
        if (!Presenter.IsAdminLogged)
            return;

        // FTP settings are passed first, then the simple data and the config are saved, and only
        // then does the page redirect.
        Presenter.SetFTPSettings(txtFTPServer.Text, txtFTPLogin.Text, txtFTPPassword.Text);
        Presenter.SaveSimpleData();

        Presenter.SaveConfig();
        // Redirect with a single argument ends the current response, so the user lands on the
        // parent folder.
        Response.Redirect("../");
    }

    /// <summary>
    /// Only direct children of the configuration panel are searched; the first control with a
    /// matching ID stops the loop, and a match that is not a TextBox is left unchanged.
    /// </summary>
    public void SetControlValue(string ControlName, string value)
    {
        foreach (System.Web.UI.Control control in dvConfig.Controls)
        {
            if (control.ID == ControlName)
            {
                if (control is System.Web.UI.WebControls.TextBox)
                {
                    (control as System.Web.UI.WebControls.TextBox).Text = value;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Returns the text of the first TextBox among the configuration panel's direct children with
    /// that ID, or an empty string when none matches.
    /// </summary>
    public string GetControlValue(string ControlName)
    {
        foreach (System.Web.UI.Control control in dvConfig.Controls)
        {
            if (control.ID == ControlName)
                if (control is System.Web.UI.WebControls.TextBox)
                    return (control as System.Web.UI.WebControls.TextBox).Text;
        }
        return "";
    }
}
