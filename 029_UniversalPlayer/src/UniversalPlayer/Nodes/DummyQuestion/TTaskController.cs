/*
 * Supplies a node's task texts for display and scores nothing. GetNodeData filters the Task table
 * by node ID and passes each TaskText through the HTML processor, returning an array that is empty
 * when no row matches.
 */
using System.Linq;
using System.Data;
using System.Web.UI;

namespace Campus.Learning.UniversalPlayer.Nodes.DummyQuestion
{
  public class TTaskController : TBaseQuestionController
	{
		public TTaskController(IMenuItem menuItem, Bussines.TUniversalDataProvider dataProvider, Campus.Learning.UniversalPlayer.Data.NorlavexUniversal dsUniversal, Campus.Catalog.Converter.Scorm.Data.NorlavexScormData dsScormData, HTMLProcessor htmlProcessor, IUniversalPlayer player)
			: base(menuItem, dataProvider, dsUniversal, dsScormData, htmlProcessor, player)
		{

		}

		public override void Prepare()
		{
		
		}

		public override object GetNodeData()
		{
		  return _dsScormData.Tables["Task"]
            .Select("NodeID='" + _menuItem.NodeID + "'")
            .Select(i => _htmlProcessor((string) i["TaskText"], 0, true))
            .ToArray();
		}
		
		public override void SetUserAnswer( object userAnswer )
		{			
		}		

		/// <summary>
		/// Task nodes are not graded, so every scoring method returns 0.
		/// </summary>
		public override decimal GetMaxResult()
		{
			return 0;
		}

		public override decimal GetUserResult()
		{
			return 0;
		}

		public override decimal CheckQuestion(object userAnswer)
		{
			return 0;
		}
	}
}
