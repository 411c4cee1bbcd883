/*
 * Shows a term tree for the learner to rearrange and checks it against the attempt limit. OnInit
 * emits the terms as hidden nested lists, a chart container that ls.js builds from them, and a
 * hidden field that holds the edited links. On postback, the field's change handler stores the
 * parsed links before the check button's click handler scores them. The click handler then
 * decrements the attempts and reports the result in a dialog.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace Campus.Learning.UniversalPlayer.Nodes.LS
{
  public class ccLSQuestion : ccBaseQuestion
  {
    LSNodeModel _data;
    HiddenField _hValue;
    Button _check;
    public ccLSQuestion(IMenuItem node, Bussines.TUniversalDataProvider dataProvider)
      : base(node, dataProvider)
    {

    }
    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);

      _data = nodeController.GetNodeData() as LSNodeModel;
      Controls.Add(new LiteralControl("<h2>" + _data.Caption + "</h2>"));
      Controls.Add(new LiteralControl("<ul class='lsTerms' style='display:none'>"));
      // Duplicate term IDs make ToDictionary throw, and a link naming an unknown ID throws
      // KeyNotFoundException; a child linked from two parents is listed under both.
      var tempTerms = _data.Terms.ToDictionary(i => i.ID, i => i);
      _data.Links.ForEach(l =>
        {
          tempTerms[l.ParentID].Children.Add(tempTerms[l.ChildID]);
          tempTerms[l.ChildID].Parent = tempTerms[l.ParentID];
        });
      // Roots are the terms left with no Parent after linking.
      BuildLists(tempTerms.Values.Where(i => (i.Parent == null)));
      Controls.Add(new LiteralControl("</ul>"));

      Controls.Add(new LiteralControl("<div id='chart'></div>"));
      _check = new Button() { ID = "check", Text = rsStrings.проверить, CssClass = "button", Visible = (nodeController.MenuItem.AttemptsRemaining > 0) };
      _check.Click += _check_Click;
      Controls.Add(_check);

      // "_" marks an untouched tree, so UserAnswer then returns the original links.
      _hValue = new HiddenField() { ID = "lstree", Value = "_" };
      _hValue.ValueChanged += new EventHandler(_hValue_ValueChanged);
      Controls.Add(_hValue);
      AddCSS("~/css/jquery.jOrgChart.css");
      AddCSS("~/css/ls.css");
      AddScript("~/scripts/jquery.jOrgChart.js");
      AddScript("~/scripts/ls.js");
      RunScriptHelper("initLS();");
    }

    void _check_Click(object sender, EventArgs e)
    {
      var res = nodeController.CheckQuestion(UserAnswer);
      nodeController.DecAttempt();
      if (nodeController.MenuItem.AttemptsRemaining == 0)
        _check.Visible = false;
      // A score of 0.756 shows as "76%" followed by the mark name; the remaining-attempts message
      // is used only while attempts are left.
      var mes = (nodeController.MenuItem.AttemptsRemaining != 0) ? string.Format(rsStrings.LSCheckResult, ((res * 100).ToString("N0") + "% " + (nodeController as TLSController).GetMarkKindName(res)), nodeController.MenuItem.AttemptsRemaining + "")
      : string.Format(rsStrings.LSNoAttempt, ((res * 100).ToString("N0") + "% " + (nodeController as TLSController).GetMarkKindName(res)));
      RunScriptHelper("$('<div>" + mes + "</div>').dialog({modal:true});");
    }

    /// <summary>
    /// Writes each term as an li carrying its ID, followed by a nested ul of its children, depth
    /// first.
    /// </summary>
    private void BuildLists(IEnumerable<TermModel> termModels)
    {
      foreach (var t in termModels)
      {
        Controls.Add(new LiteralControl("<li id=\"" + t.ID + "\">" + t.AnswerText));
        Controls.Add(new LiteralControl("<ul>"));
        BuildLists(t.Children);
        Controls.Add(new LiteralControl("</ul>"));
        Controls.Add(new LiteralControl("</li>"));
      }
    }

    void _hValue_ValueChanged(object sender, EventArgs e)
    {
      nodeController.SetUserAnswer(UserAnswer);
    }

    public override void ShowWriteAnswer()
    {
    }

    public override object UserAnswer
    {
      get
      {
        if (_hValue.Value == "_")
          return _data.Links;
        // Expects comma-separated "parent:child" GUID pairs, so "P1:C1,P2:C2" yields two pairs; a
        // segment without exactly two parts throws ArgumentException.
        var ss = _hValue.Value.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        return ss.Select(i =>
          {
            var s = i.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (s.Length != 2)
              throw new ArgumentException();
            return new Nodes.LS.LSAnswerPair() { ParentID = new Guid(s[0]), ChildID = new Guid(s[1]) };
          }).ToList();
      }
    }
  }

  public class LSAnswerPair
  {
    public Guid ParentID { get; set; }
    public Guid ChildID { get; set; }
  }
}
