/*
 * Web control that renders a test result as one literal built from an HTML format template.
 * Setting TestCheckResult clears the child controls and rebuilds them; setting it to null leaves
 * the control empty. The constructor requires a session, which supplies the mark kind name, and
 * the pass percent shown as the last template argument.
 */
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.UniversalPlayer.TestChecker;
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.TT
{
	/// <summary>
	/// Контрол, выводящий результаты теста
	/// </summary>
	[DefaultProperty("Text"), ToolboxData("<{0}:ccTestResults runat=server></{0}:ccTestResults>")]
	public class ccTestResults : WebControl
	{
		private IStudySession _studySession;
		private TTestCheckResult _testCheckResult;
		private int _neededPercent;

		public ccTestResults(IStudySession studySession, int neededPercent)
		{
			if (studySession == null)
				throw new ArgumentNullException("studySession");
			_studySession = studySession;
			_neededPercent = neededPercent;
		}

		/// <summary>
		/// Результаты теста
		/// </summary>
		public TTestCheckResult TestCheckResult
		{
			get { return _testCheckResult; }
			set
			{
				_testCheckResult = value;
				// Clearing first stops repeated assignments from stacking several result blocks.
				Controls.Clear();
				if (value == null)
					return;
				CreateControls();
			}
		}

		private void CreateControls()
		{
			// Template arguments {0}–{6}: percent, maximum, user score, missed count, mark kind
			// name, the remainder maximum − missed − user (10 − 2 − 6 = 2), and the needed
			// percent.
			Controls.Add(new LiteralControl(String.Format(rsHtmlTempaltes.TestResultTemplate,
				TestCheckResult.ProcComplite,
				TestCheckResult.MaxResult,
				TestCheckResult.UserResult,
				TestCheckResult.MissedCount,
				_studySession.MarkKindName,
				TestCheckResult.MaxResult - TestCheckResult.MissedCount - TestCheckResult.UserResult,
				_neededPercent)));
		}
	}
}
