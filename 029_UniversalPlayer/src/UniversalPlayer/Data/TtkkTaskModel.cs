/*
 * Holds one node's two source texts and its saved, ordered text pairs.
 */
namespace Campus.Learning.UniversalPlayer.Data
{
  public class TtkkTaskModel
  {
    public string Text1 { get; set; }
    public string Text2 { get; set; }
    public Campus.Learning.UniversalPlayer.Nodes.TKK.TextPairItem[] Pairs { get; set; }
  }
}
