/*
 * Panel that shows the results of one study session: student name, mark, percent complete, time
 * range and product. Assigning StudySession hides or shows the panel and then clears and refills
 * the labels. InitSession does the same, then lets an optional renderer replace the mark text and
 * fill an extra description row.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Campus.Learning.Common.Data;
using Campus.Learning.Common;

public class Controls_ucSessionResult : System.Web.UI.UserControl
{
    private IStudySession _StudySession = null;

    protected Label lbFIO;
    protected Label lbCode;
    protected Label lbProduct;
    protected Label lbTime;
    protected Label lbMark;
    protected Label lbProc;
    protected HtmlTableRow additionalRow;
    protected Label additionalText;

    protected void Page_Load(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Сессия, результаты которой должны быть отображены в панели
    /// </summary>
    public IStudySession StudySession
    {
        set
        {
            _StudySession = value;
            // A null session hides the panel, and UpdateInfo then only clears the labels.
            if (value == null)
                this.Visible = false;
            else
                this.Visible = true;
            UpdateInfo();   
        }
        get
        {
            return _StudySession;
        }
    }

    public bool IsProductChecking
    {
        get
        {
            return false;
        }
    }

    private void UpdateInfo()
    {
        // Labels are cleared first so that a null session leaves no stale values; lbProc is not
        // cleared and keeps its previous text.
        lbFIO.Text = "";
        lbMark.Text = "";
        lbTime.Text = "";
        lbProduct.Text = "";
        if (this.StudySession == null)
            return;
        lbFIO.Text = this.StudySession.StudyContract.Student.FullName;

        this.lbMark.Text = this.StudySession.GetMarkKindName();
        // The percent is wrapped in parentheses, so a value of 75 gives "(75%)".
        this.lbProc.Text = "(" + this.StudySession.ProcComplete.ToString() + "%)";
        this.lbTime.Text = this.StudySession.StartTime.ToString() + " - " + this.StudySession.EndTime.ToString();
        this.lbProduct.Text = this.StudySession.GetProductDescription();
    }

    public void InitSession(IStudySession session, ISessionResultRenderer renderer)
    {
        StudySession = session;
        // Without a renderer, the values set by UpdateInfo stay as they are.
        if (renderer != null)
        {
            String mark = renderer.GetMarkText(session);
            // The renderer's mark is applied only when it returns non-empty text, and both
            // branches hide the percent label.
            if (!String.IsNullOrEmpty(mark))
            {
                // For lesson subkinds listed by GetEtalonDelictLessonSubKinds, the session's own
                // mark kind name is shown instead of the renderer's text.
                if (!renderer.GetEtalonDelictLessonSubKinds().Contains(session.LessonSubKindID))
                {
                    lbMark.Text = mark;
                    lbProc.Visible = false;
                }
                else
                {
                    lbMark.Text = session.GetMarkKindName();
                    lbProc.Visible = false;
                }
            }
            String desc = renderer.GetResultDescription(session);
            // The extra row is made visible only for a non-empty description; nothing here hides
            // it, so otherwise it keeps whatever visibility it already had.
            if (!String.IsNullOrEmpty(desc))
            {
                this.additionalRow.Visible = true;
                this.additionalText.Text = desc;
            }
        }
    }
}
