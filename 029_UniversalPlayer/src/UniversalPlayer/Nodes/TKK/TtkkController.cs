/*
 * Stores and scores the text pairs a learner writes for a two-text node. Prepare and each save
 * reload this node's TextPair rows. GetNodeData joins the node's source texts with those rows in
 * OrderNumber order. SetUserAnswer rewrites the rows by position and persists them, and
 * GetUserResult scores what is stored.
 */
using System.Data;
using System.Linq;
using Campus.BaseEngine.DataAccess;

namespace Campus.Learning.UniversalPlayer.Nodes.TKK
{
  /// <summary>
  /// One answer pair, also used to send saved pairs to the page.
  /// </summary>
  public class TextPairItem
  {
    public string Text1 { get; set; }
    public string Text2 { get; set; }
  }

  public class TtkkController : TBaseQuestionController
  {
    public TtkkController(IMenuItem menuItem, Bussines.TUniversalDataProvider dataProvider, Data.NorlavexUniversal dsUniversal, Campus.Catalog.Converter.Scorm.Data.NorlavexScormData dsScormData, HTMLProcessor htmlProcessor, IUniversalPlayer player)
      : base(menuItem, dataProvider, dsUniversal, dsScormData, htmlProcessor, player)
    {
    }

    public override void Prepare()
    {
      _dataProvider.LoadData(_dsUniversal.TextPair, "MenuNodeID = '" + _menuItem.MenuNodeID + "'");
    }

    public override object GetNodeData()
    {
      var data = _dsScormData.Tables["TextPair"].Rows.Find(_menuItem.NodeID);
      return new Data.TtkkTaskModel()
      {
        Text1 = (string)data["Text1"],
        Text2 = (string)data["Text2"],
        Pairs = _dsUniversal.TextPair.Where(i => i.MenuNodeID == _menuItem.MenuNodeID).OrderBy(i => i.OrderNumber).Select(i => new TextPairItem() { Text1 = i.Text1, Text2 = i.Text2 }).ToArray()
      };
    }

    public override void SetUserAnswer(object userAnswer)
    {
      // Anything but a TextPairItem array is ignored, and nothing is saved.
      var data = userAnswer as TextPairItem[];
      if (data == null)
        return;

      _dataProvider.LoadData(_dsUniversal.TextPair, "MenuNodeID = '" + _menuItem.MenuNodeID+"'");

      int index = 0;
      // Pairs are matched to rows by position: item i updates or creates the row with OrderNumber
      // i.
      foreach (var d in data)
      {
        var rowText = _dsUniversal.TextPair.FirstOrDefault(i => (i.MenuNodeID == _menuItem.MenuNodeID) && (i.OrderNumber == index));
        if (rowText == null)
        {
          rowText = _dsUniversal.TextPair.NewTextPairRow();
          rowText.MenuNodeID = _menuItem.MenuNodeID;
          rowText.OrderNumber = index;
          rowText.TextPairID = System.Guid.NewGuid();
          rowText.Text1 = d.Text1;
          rowText.Text2 = d.Text2;
          _dsUniversal.TextPair.AddTextPairRow(rowText);
        }
        else
        {
          rowText.Text1 = d.Text1;
          rowText.Text2 = d.Text2;
        }
        index++;
      }

      // Rows past the new count are deleted; storing 3 pairs over 5 overwrites rows 0–2 and
      // deletes rows 3 and 4.
      _dsUniversal.TextPair.Where(i => (i.MenuNodeID == _menuItem.MenuNodeID) && (i.OrderNumber >= index)).ToList().ForEach(i => i.Delete());

      _dataProvider.Update(_dsUniversal.TextPair);
    }

    public override decimal GetUserResult()
    {
      // LoadData's count decides the empty case: with no stored rows the score is 0 and
      // CheckQuestion is not called.
      int itemsCount = _dataProvider.LoadData(_dsUniversal.TextPair, "MenuNodeID = '" + _menuItem.MenuNodeID + "'");
      if (itemsCount == 0)
        return 0;

      return CheckQuestion(_dsUniversal.TextPair
        .Where(i => i.MenuNodeID == _menuItem.MenuNodeID)
          .OrderBy(i => i.OrderNumber)
        .Select(i => new TextPairItem() { Text1 = i.Text1, Text2 = i.Text2 }).ToArray());
    }

    public override decimal CheckQuestion(object userAnswer)
    {
      var data = userAnswer as TextPairItem[];
      if (data == null)
        throw new System.Exception("Wrong userData format.");

      // Scoring is all or nothing: 39 pairs give 0, and 40 or more give 1; the page's item counter
      // also starts at 40.
      return (data.Length < 40) ? 0 : 1;
    }
  }
}
