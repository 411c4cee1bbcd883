/*
 * Login form control that exposes its text boxes as properties and raises OnLogin for the host
 * page. The event fires both when the button is clicked and when a contract is picked from the
 * grid. The host supplies candidate contracts through StudyContracts and reads the chosen contract
 * from StudyContractID.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Campus.Learning.Common.Data;

namespace Campus.Learning.Web.Shell.Controls
{
    public class ucLogin : System.Web.UI.UserControl
    {
        /// <summary>
        /// Set only by the grid selection handler, and null until a row has been selected in the
        /// current request.
        /// </summary>
        private String _StudyContractID;

        protected TextBox txtLogin;
        protected TextBox txtPassword;
        protected HtmlTableRow trLastName;
        protected TextBox txtLastName;
        protected TextBox txtStudyGroup;
        protected Button btLogin;
        protected GridView gvContracts;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public String Login
        {
            get { return txtLogin.Text; }
            set { txtLogin.Text = value; }
        }

        public String Password
        {
            get { return txtPassword.Text; }
            set { txtPassword.Text = value; }
        }

        /// <summary>
        /// Событие входа в систему
        /// </summary>
        public event EventHandler OnLogin;

        protected void btLogin_Click(object sender, EventArgs e)
        {
            // The event is raised with null event args.
            if (OnLogin != null)
                OnLogin(this, null);
        }

        public bool LastNameVisible
        {
            get { return trLastName.Visible; }
            set { trLastName.Visible = value; }
        }

        public String LastName
        {
            get { return txtLastName.Text; }
            set { txtLastName.Text = value; }
        }

        public String StudyGroup
        {
            get { return txtStudyGroup.Text; }
            set { txtStudyGroup.Text = value; }
        }

        /// <summary>
        /// Договоры, доступные для выбора
        /// </summary>
        public IStudyContract[] StudyContracts
        {
            get
            {
                // Reads back the grid's DataSource, so it reflects only what was assigned to the
                // setter in the current request.
                return (IStudyContract[])gvContracts.DataSource;
            }
            set
            {
                gvContracts.DataSource = value;
                gvContracts.DataBind();
                // The grid is shown only when a non-null array is bound.
                gvContracts.Visible = !(value == null);
            }
        }

        public String StudyContractID
        {
            get { return _StudyContractID; }
        }

        protected void gvContracts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and then no event fires.
            if (gvContracts.SelectedIndex >= 0)
            {
                // OnLogin fires once before StudyContractID is assigned and once after, so
                // handlers see first the previous value and then the new one.
                OnLogin(this, null);
                // The grid's row index is used as an index into StudyContracts, so the array must
                // be in the grid's row order.
                _StudyContractID = StudyContracts[gvContracts.SelectedIndex].StudyContractID;
                OnLogin(this, null);
            }
        }
    }
}
