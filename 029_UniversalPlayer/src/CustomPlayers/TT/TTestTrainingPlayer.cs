/*
 * Runs a training test in which each question gets three check attempts, and switches between
 * answering and review through the menu items' enabled flags. Review mode means no menu item is
 * enabled. The first call to DoShowResultOrFinish disables every item and saves the menu, so the
 * test enters review; the next call finishes the session. GetTestResult checks the answers, sets
 * the session's mark kind from the completion percentage and saves the menu.
 */
using System.Linq;
using Campus.Learning.Common.Evaluators;
using Campus.Learning.UniversalPlayer.Data;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Common.Data;
using Campus.Learning.UniversalPlayer.CustomPlayers.TTALG2;
using Campus.Learning.Web.Controls;
using Campus.Learning.UniversalPlayer.TestMixers;
using Campus.Learning.UniversalPlayer.TestChecker;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.TT
{
    public class TTestTrainingPlayer : TUniversalPlayer
    {
        public TTestTrainingPlayer(IStudySession StudySession, IController Controller)
            : base(StudySession, Controller) { }

        protected override ITestMixer CreateMixer()
        {
            // Three attempts per question; ccNavigateControlWithCheck computes attempts used as 3
            // minus those remaining, so both must agree.
            return new TMixerWithAttempts(3);
        }

        public bool IsTestReview()
        {
            var data = GetMenuData();
            // An empty menu also counts as review, because Any returns false on it.
            return !data.Any(i => i.IsEnabled);
        }

        public bool DoShowResultOrFinish()
        {
            IMenuItem[] data = GetMenuData();
            if (!IsTestReview())
            {
                // With every item disabled, IsTestReview turns true, so the next call takes the
                // Finish branch.
                data.ToList().ForEach(i => i.IsEnabled = false);

                _dataProvider.Update(_dsUniversal.MenuNode);
                return true;
            }
            else
            {
                this.Finish();
                return false;
            }
        }

        public TTestCheckResult GetTestResult()
        {
            var result = this.TestChecker.Check(this);

            // The mark kind comes from the IMarkEvaluator service, based on the percentage
            // completed.
            StudySession.MarkKind = Controller.Services.GetService<IMarkEvaluator>()
                .GetMarkKind(StudySession, result.ProcComplite);
            _dataProvider.Update(_dsUniversal.MenuNode);

            return result;
        }
    }
}
