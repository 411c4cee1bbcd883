/*
 * Placeholder question control that shows a fixed label followed by whatever the controller's
 * GetNodeData returns, accepts no answer and has nothing to reveal.
 */
using System;
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.Nodes;
using System.Web.UI;

namespace Campus.Learning.UniversalPlayer.Nodes.DummyQuestion
{
  public  class ccDummyQuestion: ccBaseQuestion
    {
      public ccDummyQuestion(IMenuItem node, TUniversalDataProvider dataProvider)
          : base(node, dataProvider)
      {}
      protected override void OnInit(EventArgs e)
      {
          base.OnInit(e);
          Controls.Add( new LiteralControl("Пустышка для :" + nodeController.GetNodeData()));
      }
      public override object UserAnswer
      {
          get
          {
              // This is always null, as the control has no input.
              return null;
          }
      }

      public override void ShowWriteAnswer()
      {
      }
    }
}
