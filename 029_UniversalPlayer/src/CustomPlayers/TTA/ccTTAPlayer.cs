/*
 * Hosts a TTTAPlayer. It builds ccTTANavControl and wires its events: a Finish click during
 * training fetches an adaptive question, and afterwards it finishes the session. The bottom menu
 * shows only during training.
 */
using System;
using Campus.Learning.Common;
using Campus.Learning.UniversalPlayer.CustomPlayers.TT;
using System.Web.UI.WebControls;
using Campus.Learning.Common.Evaluators;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Common.Data;
using Campus.Learning.UniversalPlayer.Menu;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.TTA
{
    public class ccTTAPlayer : ccTestTraining
    {
        public ccTTAPlayer(TController Controller)
            : base(Controller)
        { }

        protected override WebControl CreateNavigateControl()
        {
            _navigateControl = new ccTTANavControl(Player);

            // The Check click goes to the inherited ResultOnOnCheck handler.
            _navigateControl.onCheck += new EventHandler(ResultOnOnCheck);
            _navigateControl.onFinishClicked += new EventHandler(result_onFinishClicked);

            return _navigateControl;
        }

        void result_onFinishClicked(object sender, EventArgs e)
        {
            if (TTAPlayer.IsTraining())
                TTAPlayer.GetAdaptiveQuestion();
            else
                TTAPlayer.Finish();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Set after the base builds the controls, so _bottomMenuControl already exists.
            _bottomMenuControl.Visible = TTAPlayer.IsTraining();
        }

        private TTTAPlayer TTAPlayer { get { return player as TTTAPlayer; } }
    }
}
