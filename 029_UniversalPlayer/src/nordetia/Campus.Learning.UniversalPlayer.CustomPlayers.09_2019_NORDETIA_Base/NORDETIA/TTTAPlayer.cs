/*
 * Test player that creates the two-part mixer with 3 attempts and the adaptive navigator, and
 * passes itself to both. Its menu data is the flattened children of all top-level rows, so it
 * holds the questions of both parts. GetAdaptiveQuestion asks the mixer for the next adaptive row.
 * When none is left, through the limit or the no-more exceptions, it finishes the test with
 * skipRedirect set. Otherwise it refreshes the navigator's items so they contain the new row,
 * moves to that row, saves the menu rows and refreshes the UI.
 */
using System;
using System.Linq;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.Common;
using Campus.Learning.UniversalPlayer.TestMixers;
using Campus.BaseEngine.Interfaces;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Navigation;
using Campus.Learning.Common.Data;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.TTA
{
	public class TTTAPlayer : TUniversalPlayer
	{
		public TTTAPlayer(IStudySession StudySession, IController Controller)
			: base(StudySession, Controller)
		{

		}
		protected override ITestMixer CreateMixer()
		{
			return new TTAMixer(3,this);
		}

		protected override TSimpleNavigator CreateNavigator()
		{
			return new TTANavigator(_dsUniversal, _dsStorage, GetMenuData(),this);
		}

		public override IMenuItem[] GetMenuData()
		{
			_dsUniversal.MenuNode.ClearCache();
			// ClearCache comes first so that rows added since the last read, such as a new
			// adaptive question, appear in RootMenuItems.
			return _dsUniversal.MenuNode.RootMenuItems.SelectMany(i => i.Children).ToArray();
		}

		public bool IsTraining(){
			// True while the current question belongs to the first group (OrderNumber 1).
			return this.Navigator.GetCurrent().ParentItem.OrderNumber == 1;
		}

		public void GetAdaptiveQuestion()
		{
			var mixer = this._testMixer as TTAMixer;
			IMenuItem nextNode;
			try
			{
				nextNode = mixer.GetNextAdaptiveNode();
			}
			catch (Exception ex) when (ex is NoMoreThemeException || ex is NoMoreQuestionException)
			{
				// вопросы для адаптивной части закончились - тест завершается
				nextNode = null;
			}

			if (nextNode == null)
			{
				skipRedirect = true;
				this.Finish();
				return;
			}

			//обновляем древо.
			Navigator.UpdateMenuItems(GetMenuData());

			//передвигаем курсор.
			Navigator.MoveItem(nextNode);

			//сохранение
			_dataProvider.Update(_dsUniversal.MenuNode);

			//обновление UI
			UpdateUI();
	
		}
	

		public bool IsAllTrainingAnswered()
		{
			// Only rows with a parent are checked, which are the questions of both groups; group
			// rows are ignored.
			return !_dsUniversal.MenuNode.AsQueryable<NorlavexUniversal.MenuNodeRow>().Any(i => !i.IsAnswered && !i.IsParentIDNull());
		}
	}
}
