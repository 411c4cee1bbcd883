/*
 * Builds the exam menu in dsUniversal from the storage tree. The root node's children, except the
 * last two, are copied in order under one root menu row. The second-to-last child becomes a
 * disabled branch whose children are shuffled and given three attempts each. The last child
 * becomes a disabled branch holding one randomly picked child. Storage must hold a node with no
 * parent, and that root needs at least two children, or First() and the indexing throw.
 */
using System;
using System.Linq;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.UniversalPlayer.TestMixers;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common.Data;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.EPT
{
	public class TEPTMixer : TBaseTestMixer
	{
		public override void MixTest(IStudySession StudySession, NorlavexScormData dsStorage, NorlavexUniversal dsUniversal, int QuestionsCount)
		{
			// Passed to CopyNodeToMenu only for the shuffled test questions; every other copy gets
			// 0.
			int AttemptsCount = 3;
			//tree starts here
			var root = (from i in dsStorage.Node.AsEnumerable() where i.IsParentNodeIDNull() select i).First();
			var RootMenu = dsUniversal.MenuNode.NewMenuNodeRow();
			InitMenuNode(StudySession, RootMenu, root, 0);
			dsUniversal.MenuNode.AddMenuNodeRow(RootMenu);

			var nodes = root.GetNodeRows().ToList();
			//Экзамен состоит из страницы с информацией и страницы с тестовыми вопросами и рабочей области с рабочими вопросами
			var index = 0;
			// With 5 children, indexes 0 to 2 are copied here, index 3 becomes the test branch and
			// index 4 the work branch.
			for (var i = 0; i < nodes.Count - 2; i++)
			{
				var node = nodes[i];
				CopyNodeToMenu(node, RootMenu, dsUniversal, StudySession, index++, 0, false);
			}

			//отдельный браунчик для тестов, чтобы перемешивать вопросы только для тестов
			var unwrappedtest = nodes[nodes.Count - 2];
			var testMenu = dsUniversal.MenuNode.NewMenuNodeRow();
			testMenu.ParentID = RootMenu.MenuNodeID;
			InitMenuNode(StudySession, testMenu, unwrappedtest, nodes.Count - 1);
			testMenu.IsEnabled = false;
			dsUniversal.MenuNode.AddMenuNodeRow(testMenu);
				
			index = 0;
			// Sorting by a fresh Guid per element gives a random order, and index restarts at 0 so
			// positions count within this branch.
			unwrappedtest.GetNodeRows().OrderBy(i => Guid.NewGuid()).ToList().ForEach(i => CopyNodeToMenu(i, testMenu, dsUniversal, StudySession, index++, AttemptsCount, true));

			//отдельный браунчик для рабочей области
			var workMenu = dsUniversal.MenuNode.NewMenuNodeRow();
			workMenu.ParentID = RootMenu.MenuNodeID;
			workMenu.IsEnabled = false;
			InitMenuNode(StudySession, workMenu, nodes.Last(), nodes.Count);
			dsUniversal.MenuNode.AddMenuNodeRow(workMenu);
				
			index = 0;
			nodes.Last().GetNodeRows().OrderBy(i => Guid.NewGuid()).Take(1).ToList().ForEach(i => CopyNodeToMenu(i, workMenu, dsUniversal, StudySession, index++, 0, true));
		}
	}
}
