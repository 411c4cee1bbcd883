/*
 * Shows the student's per-discipline report: a DevExpress grid fed by an object data source, and a
 * label telling how far the student is ahead of or behind the individual schedule. The presenter's
 * study coefficient is scaled to a whole percentage and mapped to one of several message bands and
 * a colour. The data source's report container is bound to the application-wide schedule
 * controller and to the current study contract. Both must exist when the grid binds.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web.ASPxGridView;
using Campus.Learning.Web;
using Campus.Learning.Common.Data;


    public class ModuleReport : BasePage<MobileReportPresenter>
    {
        protected ObjectDataSource ReportDS;
        protected DevExpress.Web.ASPxGridView.ASPxGridView GridViewReport;
        protected DevExpress.Web.ASPxEditors.ASPxLabel lbStudyKoef;

        #region Page
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Master.Caption = "Отчет по дисциплинам";
            Master.Description = "Раздел «Контроль за учебным процессом» поможет Вам отследить динамику выполнения Вашего семестрового учебного плана, определить степень его выполнения, процент опережения (отставания) индивидуального графика.";
            // The coefficient label is computed only on full page loads; grid callbacks skip this
            // work.
            if (!this.Page.IsCallback)
            {
                try
            { 
                        // The coefficient is a fraction where 1.0 means on schedule. The cast
                        // truncates, so 0.857 becomes 85 and 1.199 becomes 119.
                        var koef = (int)(Presenter.GetStudyCoef() * 100);
                        string comment = String.Empty;
                        // Bands below 100 report the lag as 100 - koef: koef 35 falls in the "<
                        // 40" band and reports 65%. Bands above 100 report the lead as koef - 100:
                        // koef 130 falls in the "< 160" band and reports 30%. Exactly 100 gets the
                        // on-schedule text with no number.
                        if(koef < 20)
                        {
                            comment = String.Format("Уважаемый студент! Отставание от учебного процесса составляет {0} % (12 ак.ч). Если Вы в ближайшее время не начнете усиленно заниматься, то не успеете пройти все занятия вовремя!", 100 - koef);
                        }
                        else  if(koef < 40){
                            comment= String.Format("Уважаемый студент! Вы отстаете по графику индивидуальных занятий на {0}%. Приложите максимум усилий для выполнения пропущенных заданий! ", 100 - koef);
                        }
                        else  if(koef < 100){
                            comment = String.Format("Уважаемый студент! Отставание от учебного процесса составляет {0}% (12 ак.ч). Прилежней относитесь к своим учебным обязанностям!", 100 - koef);
                        }
                        else if(koef == 100){
                            comment = "Уважаемый студент! Вы обучаетесь согласно индивидуальному графику.";
                        }
                        else if(koef < 120)
                        {
                            comment = String.Format("Опережение графика учебного процесса составляет {0}% (24 ак.ч). Молодец!", koef-100);
                        }
                        else if(koef < 160)
                        {
                            comment = String.Format("Опережение графика учебного процесса составляет {0}% (24 ак.ч). Феноменально!", koef - 100);
                        }
                        else if (koef < 180)
                        {
                            comment = String.Format("Опережение графика учебного процесса составляет {0}% (24 ак.ч). Так держать!", koef - 100);
                        }
                        else if (koef >= 180)
                        {
                            comment = String.Format("Опережение графика учебного процесса составляет {0}% (24 ак.ч). Замечательно, что Вы так ответственно относитесь к обучению.", koef - 100);
                        }
                        lbStudyKoef.Text = comment;
                        // Red when behind schedule, green when ahead, black when exactly on
                        // schedule.
                        lbStudyKoef.ForeColor = (koef < 100)? System.Drawing.Color.Red : (koef > 100)? System.Drawing.Color.Green : System.Drawing.Color.Black;
                    }
                catch
                {
                        // Any failure while getting or formatting the coefficient leaves the label
                        // empty instead of showing an error.
                        lbStudyKoef.Text = "";
                    }
                }
        }
        #endregion

        #region IPage Members

        public override void AddErrorMessage(string Message)
        {
            Master.ErrorMessage = Message;
        }

        #endregion

        /// <summary>
        /// Runs after the ObjectDataSource creates its business object. The instance is cast to
        /// TReportContainer and initialised with the "ScheduleController" that Global stores in
        /// application state, plus the signed-in student's contract id. If the session has no
        /// current contract, the member access throws.
        /// </summary>
        protected void ReportDS_ObjectCreated(object sender, ObjectDataSourceEventArgs e)
        {
            ((TReportContainer)e.ObjectInstance).Init((Campus.Learning.Scheduler.Common.TController)Application["ScheduleController"],
                SessionData.CurrentStudyContract.StudyContractID);
        }

        /// <summary>
        /// Typed view of the master page, so the caption, description and error text can be set
        /// without casts at each use.
        /// </summary>
        public BaseDesingPage Master
        {
            get { return (BaseDesingPage)base.Master; }
        }
}
