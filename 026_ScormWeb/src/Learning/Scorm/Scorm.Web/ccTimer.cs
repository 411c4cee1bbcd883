/*
 * Renders a client-side countdown. SetTimer emits a "time left" label with hours, minutes and
 * seconds spans, plus a script that lowers TimeLeft once a second and redraws the spans with
 * two-digit values. When TimeLeft reaches zero, every span shows the "time finished" text and
 * FinishAction runs. Each SetTimer call adds another literal, so it should be called once per
 * control.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace Campus.Learning.Scorm.Web
{
    [ToolboxData("<{0}:ccTimer runat=server></{0}:ccTimer>")]
    [DefaultProperty("Text")]
    public class ccTimer : WebControl
    {

        public void SetTimer(int Seconds, string FinishAction)
        {

            StringBuilder s = new StringBuilder();

            // The script finds these spans by their ids, Hours, Minutes and Seconds.
            s.AppendLine(Resources.rsScripts.TimeLeft + ": <span id='Hours'></span>: <span id='Minutes'></span>: <span id='Seconds'>");
            s.AppendLine("<script language='JavaScript'>");
            s.AppendLine("\t");
            s.AppendLine("\tfunction ShowTimeLeft()");
            s.AppendLine("\t{");
            // The value is lowered before drawing, so the first immediate call shows Seconds minus
            // one.
            s.AppendLine("\t\tTimeLeft--;");
            s.AppendLine("\t\tif (TimeLeft <= 0)");
            s.AppendLine("\t\t{");
            s.AppendLine("\t\t\tHours.innerHTML = '" + Resources.rsScripts.TimeFinished + "';");
            s.AppendLine("\t\t\tMinutes.innerHTML = '" + Resources.rsScripts.TimeFinished + "';");
            s.AppendLine("\t\t\tSeconds.innerHTML = '" + Resources.rsScripts.TimeFinished + "';");
            // FinishAction is inserted as raw JavaScript, e.g. "FinishProduct()".
            s.AppendLine("         " + FinishAction + ";");
            s.AppendLine("\t\t}");
            s.AppendLine("\t\telse");
            s.AppendLine("\t\t{");
            // Example: TimeLeft 3724 gives 1 hour, 62 % 60 = 2 minutes and 4 seconds, shown as 01:
            // 02: 04.
            s.AppendLine("\t\t\tHours.innerHTML = Math.floor(TimeLeft / 60 /60);");
            s.AppendLine("\t\t\tMinutes.innerHTML = Math.floor(TimeLeft / 60) % 60  ;");
            s.AppendLine("\t\t\tSeconds.innerHTML = TimeLeft % 60;");
            s.AppendLine("\t\t\t");
            s.AppendLine("\t\t\tif (Hours.innerHTML < 10) Hours.innerHTML = '0' + Hours.innerHTML");
            s.AppendLine("\t\t\tif (Minutes.innerHTML < 10) Minutes.innerHTML = '0' + Minutes.innerHTML");
            s.AppendLine("\t\t\tif (Seconds.innerHTML < 10) Seconds.innerHTML = '0' + Seconds.innerHTML");
            s.AppendLine("\t\t}");
            s.AppendLine("\t}\t");
            s.AppendLine("var TimeLeft = " + Seconds.ToString() +";");
            // When Seconds is zero or below, no interval starts and the spans stay empty.
            s.AppendLine("\tif (TimeLeft > 0)\t");
            s.AppendLine("\t{");
            s.AppendLine("\t\twindow.setInterval('ShowTimeLeft()', 1000);");
            s.AppendLine("\t\tShowTimeLeft();");
            s.AppendLine("\t}");
            s.AppendLine("</script>");

            Controls.Add(new LiteralControl(s.ToString()));

        }

    }
}
