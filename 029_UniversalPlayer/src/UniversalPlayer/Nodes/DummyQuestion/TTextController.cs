/*
 * Supplies one node's HTML text for display and takes part in grading only by returning zero
 * scores.
 */
namespace Campus.Learning.UniversalPlayer.Nodes.DummyQuestion
{
  public class TTextController : TBaseQuestionController
  {
    public TTextController(IMenuItem menuItem, Bussines.TUniversalDataProvider dataProvider, Campus.Learning.UniversalPlayer.Data.NorlavexUniversal dsUniversal, Campus.Catalog.Converter.Scorm.Data.NorlavexScormData dsScormData, HTMLProcessor htmlProcessor, IUniversalPlayer player)
      : base(menuItem, dataProvider, dsUniversal, dsScormData, htmlProcessor, player)
    {

    }

    public override void Prepare()
    {
    }

    /// <summary>
    /// Looks up the TextData row by its primary key, the node ID, and passes its HTMLText through
    /// the HTML processor; a matching row is required.
    /// </summary>
    public override object GetNodeData()
    {
      return
        _htmlProcessor((string)
                       _dsScormData.Tables["TextData"].Rows.Find(_menuItem.NodeID)["HTMLText"], 0, true);
    }

    public override void SetUserAnswer(object userAnswer)
    {
    }

    /// <summary>
    /// No answer is kept, so the scores are always 0.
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
