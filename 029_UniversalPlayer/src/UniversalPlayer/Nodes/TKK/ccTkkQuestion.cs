/*
 * Renders the two-text task and collects the learner's pairs through a hidden field that tkk.js
 * fills. OnInit reads the task model and builds the source texts, the list of saved pairs and a
 * save button. On postback, the hidden field's change handler decodes the pairs and passes them to
 * the controller for storage.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Campus.Learning.UniversalPlayer.Nodes.TKK
{
  public class ccTkkQuestion : ccBaseQuestion
  {
    private Data.TtkkTaskModel _data;
    private Panel _plText1;
    private Panel _plText2;
    private UpdatePanel _upPanel;
    private HiddenField _hidden;
    private Button _btSave;
    public ccTkkQuestion(IMenuItem node, Bussines.TUniversalDataProvider dataProvider)
      : base(node, dataProvider)
    {
    }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      _data = nodeController.GetNodeData() as Data.TtkkTaskModel;
      BuildQuestion(_data);
    }

    private void BuildQuestion(Data.TtkkTaskModel data)
    {
      AddCSS("~/css/tkk.css");
      AddScript("~/scripts/tkk.js");
      // The stylesheet and script are registered before this check, so they are added even when
      // the model is missing.
      if (data == null)
        throw new ArgumentNullException("data");

      Controls.Add(new LiteralControl("<div class='tkkQuestion'>"));

      _btSave = new Button() { ID = "save", CssClass = "button saveButton", Text = rsStrings.Сохранить };
      _btSave.Click += (sender, args) => nodeController.Refresh();
      Controls.Add(_btSave);
      Panel plContent = new Panel() { CssClass = "tkkContent" };
      Controls.Add(new LiteralControl("<h2>" + rsStrings.TKKHeader + "</h2>"));
      _plText1 = new Panel() { CssClass = "tkkText tkkText1" };
      // Source texts go in as raw markup, while the saved pairs below are HTML-encoded.
      _plText1.Controls.Add(new LiteralControl(data.Text1));
      plContent.Controls.Add(_plText1);
      _plText2 = new Panel() { CssClass = "tkkText tkkText2" };
      _plText2.Controls.Add(new LiteralControl(data.Text2));
      plContent.Controls.Add(_plText2);

      Controls.Add(plContent);

      Panel p = new Panel() { CssClass = "plAnswers" };
      // The counter starts at 40, the same count CheckQuestion requires.
      p.Controls.Add(new LiteralControl("<div>" + rsStrings.TKKAnswersHEader + "<span id='itemsLeft'>40</span>.</div>"));
      p.Controls.Add(new LiteralControl("<ul class='answers'>"));
      foreach (var d in data.Pairs)
      {
        p.Controls.Add(new LiteralControl("<li><div class='answer1'>" + HttpUtility.HtmlEncode(d.Text1) + "</div><div class='answer2'>" + HttpUtility.HtmlEncode(d.Text2) + "</div></li>"));

      }
      p.Controls.Add(new LiteralControl("</ul>"));
      Controls.Add(p);
      _upPanel = new UpdatePanel() { ID = "tkkUpdate", UpdateMode = UpdatePanelUpdateMode.Conditional };
      _hidden = new HiddenField() { ID = "hidd_answers" };
      _hidden.ValueChanged += new EventHandler(_hidden_ValueChanged);
      Controls.Add(_hidden);
      RunScriptHelper("InitTkk();initList();");
      Controls.Add(new LiteralControl("</div>"));
    }

    void _hidden_ValueChanged(object sender, EventArgs e)
    {
      // Values are '|'-separated and URL-encoded, alternating Text1 and Text2: "a|b|c" yields
      // (a,b) and (c,""). Empty segments are dropped before pairing, so "a||c" yields (a,c).
      string[] ss = (_hidden.Value).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
      var data = ss.Select((o, i) =>
        {
          // Odd indices are second halves already consumed, so they return null and are filtered
          // out.
          if (i % 2 == 1)
            return null;
          return new Nodes.TKK.TextPairItem() { Text1 = HttpUtility.UrlDecode(ss[i]), Text2 = (i + 1 < ss.Length) ? HttpUtility.UrlDecode(ss[i + 1]) : "" };
        }).Where(i => (i != null)).ToArray();
      nodeController.SetUserAnswer(data);
    }



    public override void ShowWriteAnswer()
    {
    }

    /// <summary>
    /// Answers are sent through the hidden field, so this returns null.
    /// </summary>
    public override object UserAnswer
    {
      get { return null; }
    }
  }
}
