/*
 * Builds the SCORM player page inside a learning-player control. Setting the player property runs
 * CreateControls: a timed attempt with no time left is finished and nothing is built; otherwise
 * the session is checked, an encrypted forms-authentication ticket carrying the player data is
 * issued, and the player script, an optional countdown timer, a finish button and optional help
 * and communicate links are added. At render time a timed-out session is finished and the control
 * is hidden. Errors from rendering or finishing are shown as text inside the control. The player
 * URL comes from the "ScormSection" configuration section.
 */
using System;
using System.Threading;
using Campus.Learning.Common;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Web.Controls.LearningProduct;
using System.Web.UI.WebControls;
using System.Web.UI;
using Campus.Learning.Scorm.Web.Resources;
using System.Web.Security;
using Campus.Learning.Scorm.Common;

namespace Campus.Learning.Scorm.Web
{
    public class ccScormLearningControl: ccBaseLearningPlayerControl
    {
        
        /// <summary>
        /// Read from configuration on each access; a missing section raises TracedException with
        /// the section name.
        /// </summary>
        private string PlayerApplicationURL
        {
            get
            {
                IConfigSettings settings = Controller.Services.GetService<IConfigSettings>();
                ScormSection section = settings.GetSection<ScormSection>("ScormSection");
                if (section == null)
                {
                    throw new TracedException(rsScripts.SectionNotFound, "ScormSection");
                }

                return section.PlayerApplicationURL; 
            }
        }
        
        public ccScormLearningControl(IController Controller)
        {
            // Controller must be assigned before player is set, because CreateControls reaches the
            // configuration through Controller.Services.
            ParamMissedException.CheckParam(Controller, "ctor", "Controller");
            this.Controller = Controller;

         
        }

        public override void RenderControl(HtmlTextWriter writer)
        {
            try
            {
                if (player.StudySession.StudySessionStatus == EStudySessionStatus.TimeOut)
                {
                    // A hidden control renders nothing, so base.RenderControl outputs no player
                    // after a timeout.
                    player.Finish();
                    Visible = false;
                }
 
            }
            catch (Exception e)
            {
                // The exception text is rendered in place of propagating the error.
                Controls.Add(new LiteralControl(TExceptionTextBuilder.GetExceptionText(e)));
            }

            base.RenderControl(writer);
        }

        public override ILearningProductPlayer player
        {
            get
            {
                   return base.player;
            }
            set
            {
                base.player = value;
                // Child controls are built at once, so setting player a second time adds a second
                // set.
                CreateControls();
            }
        }
        
        private void CreateControls()
        {
            // Throws InvalidCastException if the player is not a TScormPlayer.
            TScormPlayer scormPlayer = (TScormPlayer)player;

            int fullWorkTime = scormPlayer.GetFullWorkTimeInSeconds();
            int remainTime = scormPlayer.GetRemainTimeInSeconds();
            // Only timed products are closed here. For example, full time 3600 with remain 0
            // finishes and returns; an untimed product (full time 0) goes on.
            if (fullWorkTime > 0 && remainTime <= 0)
            {
                player.Finish();
                return;
            }

            player.CheckSession();

            DateTime issueDate = DateTime.Now;
            DateTime now = DateTime.Now;
            // The ticket expires remainTime seconds after now, e.g. 900 gives fifteen minutes, and
            // carries GetScormPlayerData as its user data.
            string encryptedTicket = FormsAuthentication.Encrypt(
                new FormsAuthenticationTicket(1, "AttemptID", issueDate, now.AddSeconds(remainTime), true, scormPlayer.GetScormPlayerData()));

            Controls.Add(new LiteralControl(rsScripts.TimerScript));
            // Placeholders: {0} player URL, {1} session ID, {2} current culture, {3} ticket, {4}
            // "true" when the session is already finished.
            Controls.Add(new LiteralControl(string.Format(rsScripts.playerFront,
                PlayerApplicationURL,
                player.StudySession.StudySessionID,
                Thread.CurrentThread.CurrentCulture,
                encryptedTicket,
                player.StudySession.StudySessionStatus == EStudySessionStatus.Finished ? "true" : "false")));

            if (fullWorkTime > 0)
            {
                // Remaining time is read again, and the timer calls the page's FinishProduct()
                // when it reaches zero.
                int secondsLeft = scormPlayer.GetRemainTimeInSeconds();
                ccTimer timer = new ccTimer();
                timer.SetTimer(secondsLeft, "FinishProduct()");
                Controls.Add(timer);
            }

            Controls.Add(new LiteralControl("<br/>"));

            Button btFinish = new Button();
            // The client handler CloseScormWindow() runs in the browser, and btFinish_Click
            // finishes the attempt on the server.
            btFinish.Attributes.Add("onclick", "CloseScormWindow()");
            btFinish.Text = rsScripts.Finish;
            btFinish.CssClass = "InputTypeButton";
            btFinish.Click += new EventHandler(btFinish_Click);
            Controls.Add(btFinish);

            string helpPath = scormPlayer.GetHelpPath();
            // The link is added only when a help path exists; the communicate link below follows
            // the same rule.
            if (!string.IsNullOrEmpty(helpPath))
            {
                Controls.Add(new LiteralControl("<a id='helpButton' class='button' title='" + rsScripts.Help + "' href='" + helpPath + "'>?</a>"));
            }

            string communicatePath = scormPlayer.GetCommunicatePath();
            if (!string.IsNullOrEmpty(communicatePath))
            {
                Controls.Add(new LiteralControl("<a id='communicateButton' target='_blank' class='button' title='" + rsScripts.Сommunicate + "' href='" + communicatePath + "'>" + rsScripts.Сommunicate + "</a>"));
            }
		}

        private void btFinish_Click(object sender, EventArgs e)
        {
            try
            {
                // Errors are shown as text so the page still renders.
                player.Finish();
            }
            catch (Exception ex)
            {
                Controls.Add(new LiteralControl(TExceptionTextBuilder.GetExceptionText(ex)));
            }
        }
    }
}
