/*
 * Renders a node's processed HTML text as raw markup and collects no answer; UserAnswer is always
 * null and ShowWriteAnswer does nothing.
 */
using System.Web.UI;
using System;

namespace Campus.Learning.UniversalPlayer.Nodes.DummyQuestion
{	
    public class ccText : ccBaseQuestion
    {		
		public ccText(IMenuItem node, Bussines.TUniversalDataProvider dataProvider)
			: base(node, dataProvider)
		{
	
		}
	
		protected override void OnInit(EventArgs e)
		{
			base.OnInit( e );			
            Controls.Add(new LiteralControl((string)nodeController.GetNodeData())); 
		}		

		public override void ShowWriteAnswer()
		{
		}
		
		public override object UserAnswer 
		{
            get { return null; }
        }
	}
}
