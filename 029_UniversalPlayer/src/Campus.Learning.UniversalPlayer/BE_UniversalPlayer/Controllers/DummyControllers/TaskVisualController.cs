/*
 * Renders a task node by adding each string from the controller's node data as raw HTML, each
 * followed by a horizontal rule. The task never yields a user answer, and showing the correct
 * answer adds nothing.
 */
using System;
using System.Web.UI.WebControls;
using Campus.BaseEngine.Interfaces;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer.Nodes.DummyQuestion
{
	public class ccTask : ccBaseQuestion
	{
		public ccTask(IMenuItem node, Bussines.TUniversalDataProvider dataProvider) : base(node, dataProvider) { }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The cast requires GetNodeData to return a string array; any other type throws here.
            string[] textArray = (string[])nodeController.GetNodeData();
            foreach (string s in textArray)
            {
                Controls.Add(new System.Web.UI.LiteralControl(s));
                Controls.Add(new System.Web.UI.LiteralControl("<hr/>"));
            }
        }

        public override object UserAnswer
        {
            get { return null; }
        }

        public override void ShowWriteAnswer()
        {
            // у задания нет правильного ответа: текст задания уже показан
        }

    }
}
