/*
 * Main page. On load it fills the user info panel and the master page caption from the current
 * contract in session data, and sets the description and top caption from resources. In
 * LICScheduler mode it throws a TracedException unless the presenter's IsLICProfileNew returns
 * true. Messages passed to AddErrorMessage are shown in the master page's error banner.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.Adapters;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security;

using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Web;
using Campus.Learning.Web.Shell;
using Campus.Learning.Web.Controls.SelectProduct;

using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.Learning.Web.Shell.Controls;

/// <summary>
/// Главная страница
/// </summary>
public class _Default : Campus.Learning.Web.BasePage<DefaultPagePresenter>, IDefaultPage
{

    protected void Page_Load(object sender, EventArgs e)
    {        
        UcUserInfo1.StudyContract = this.SessionData.CurrentStudyContract;
        // Dereferences CurrentStudyContract.Student, so a contract must already be selected when
        // this page loads.
        this.Master.Caption = this.SessionData.CurrentStudyContract.Student.FullName;
        this.Master.Description = Resources.rsStrings.Default_Description;
        this.Master.TopCaption = Resources.rsStrings.Default_FIO;

        if (this.Presenter.Controller.workMode == EWorkMode.LICScheduler)
            if (!this.Presenter.IsLICProfileNew())
            {
                throw new TracedException(Resources.rsStrings.Default_ProfileError);
            }
        
    }

    #region IDefaultPage Members

    public override void AddErrorMessage(string Message)
    {
        this.Master.ErrorMessage = Message;
    }

    #endregion

    public new BaseDesingPage Master
    {
        // Casts the master page to BaseDesingPage, so this page must use a master derived from it.
        get { return (BaseDesingPage)base.Master; }
    }

    protected Controls_ucUserInfo UcUserInfo1;
}
