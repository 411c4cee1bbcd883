/*
 * Turns the storage root's children, taken in pairs, into menu groups. In each pair, the
 * odd-indexed node becomes the group row. The even-indexed node before it becomes the group's
 * child with OrderNumber 1. The group node's own children follow as siblings numbered from 2.
 */
using System.Linq;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common.Data;
using Campus.Learning.UniversalPlayer.Controls;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.UniversalPlayer.TestMixers;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.MP
{
	public class MPMixer : TBaseTestMixer
	{
		public override void MixTest(IStudySession StudySession, NorlavexScormData dsStorage, NorlavexUniversal dsUniversal, int QuestionsCount)
		{
			//tree starts here
			var root = (from i in dsStorage.Node.AsEnumerable() where i.IsParentNodeIDNull() select i).First();
			var nodes = root.GetNodeRows().ToList();
			var number = 0;
			// Stepping by two with i + 1 < Count drops an unpaired last node: with 5 children,
			// pairs (0,1) and (2,3) are built and node 4 is skipped.
			for (var i = 0; i + 1 < nodes.Count; i += 2)
			{

				var groupNode = dsUniversal.MenuNode.NewMenuNodeRow();
				var groupNodeDed = nodes[i+1];
				InitMenuNode(StudySession, groupNode, groupNodeDed, 0);
				dsUniversal.MenuNode.AddMenuNodeRow(groupNode);

				var videoNode = dsUniversal.MenuNode.NewMenuNodeRow();
				var video = nodes[i];
				InitMenuNode(StudySession, videoNode, video, 0);
				videoNode.ParentID = groupNode.MenuNodeID;
				videoNode.OrderNumber = 1;
				dsUniversal.MenuNode.AddMenuNodeRow(videoNode);

				var orderNumber = 2;
				nodes[i+1].GetNodeRows().ToList().ForEach(question =>
					{
						var table = dsUniversal.MenuNode.NewMenuNodeRow();
						InitMenuNode(StudySession, table, question, 0);
						table.ParentID = groupNode.MenuNodeID;

						table.OrderNumber = orderNumber++;

						dsUniversal.MenuNode.AddMenuNodeRow(table);
					});
			}
		}
	}
}
