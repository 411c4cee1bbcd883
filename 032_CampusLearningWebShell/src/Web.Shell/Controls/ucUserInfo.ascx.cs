/*
 * Panel that shows a study contract's student name, group and contract number, and refreshes the
 * labels as soon as StudyContract is set.
 */
using System;
using System.Web.UI.WebControls;

using Campus.Learning.Common.Data;

public class Controls_ucUserInfo : System.Web.UI.UserControl
{
    private IStudyContract _StudyContract;

    protected Label lbFIO;
    protected Label lbContractNumber;
    protected Label lbGroupName;
    protected Image imPhoto;

    protected void Page_Load(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Договор, данные по которому отображаются в панели
    /// </summary>
    public IStudyContract StudyContract
    {
        get
        {
            return _StudyContract;
        }
        set
        {
            _StudyContract = value;
            UpdateStudentInfo();
        }
    }

    private void UpdateStudentInfo()
    {
        // A null contract leaves the labels as they were instead of clearing them.
        if (StudyContract != null)
        {
            lbFIO.Text = StudyContract.Student.FullName;
            // A null group column is shown as an empty string.
            if (!StudyContract.IsStudyGroupNull())
                lbGroupName.Text = StudyContract.StudyGroup;
            else
                lbGroupName.Text = "";
            lbContractNumber.Text = StudyContract.ContractNumber;
        }
    }
}
