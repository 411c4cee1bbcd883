/*
 * Before the standard universal player UI is built, asks the exam-work player for a redirect
 * address; a non-empty result sends the browser there instead of rendering the player.
 */
#region using

using System.Web.UI;

#endregion

namespace Campus.Learning.UniversalPlayer.CustomPlayers.EE
{
    /// <summary>
    /// экзаменационная работа эктуального экзамена
    /// </summary>
    public class ссExamWorkPlayer : ccUniversalPlayer
    {
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="Controller">контроллер</param>
        public ссExamWorkPlayer(Common.TController Controller)
            : base(Controller)
        {

        }

        protected override void CreateControls()
        {
            // Player must be an ExamWorkPlayer for this call to be reached.
            string result = (this.Player as ExamWorkPlayer).AsessingRedirectURK();
            if (!string.IsNullOrEmpty(result))
            {
                Page.Response.Redirect(result);
                
            }
            else
            {
                // An empty or null result falls back to the full base UI build.
                base.CreateControls();
            }

        }
    }
}
