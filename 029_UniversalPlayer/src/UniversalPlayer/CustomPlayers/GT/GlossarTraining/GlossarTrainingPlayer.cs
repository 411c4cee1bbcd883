/*
 * Glossary-training player that plugs in TGlossarMixer and GlossarChecker. It can rebuild its
 * navigator, and it switches to control mode by moving to the second menu item, saving the menu
 * table and redrawing.
 */
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.UniversalPlayer.TestChecker;
using Campus.Learning.UniversalPlayer.TestMixers;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.GT
{
	public class GlossarTrainingPlayer : TUniversalPlayer
	{
		public GlossarTrainingPlayer(IStudySession StudySession, IController Controller)
			: base(StudySession, Controller)
		{

		}

		protected override ITestMixer CreateMixer()
		{
			return new TGlossarMixer();
		}
		protected override ITestChecker CreateChecker()
		{
			return new GlossarChecker();
		}

        public void RefreshMenu()
        {
            if (Navigator != null)
            {
                // Detaching from the old navigator first keeps a replaced navigator from still
                // calling the node-changed handler alongside the new one.
                Navigator.onMenuStateChanged -= Navigator_onNodeChanged;
            }
            Navigator = CreateNavigator();
            Navigator.onMenuStateChanged += Navigator_onNodeChanged;
        }
		
		public void FinishGlossar()
		{
		}

		public void GoToControlMode()
		{
			var trainingGroup = GetMenuData()[1];
			Navigator.MoveItem(trainingGroup);
			_dataProvider.Update(_dsUniversal.MenuNode);
			UpdateUI();
		}
	}
}
