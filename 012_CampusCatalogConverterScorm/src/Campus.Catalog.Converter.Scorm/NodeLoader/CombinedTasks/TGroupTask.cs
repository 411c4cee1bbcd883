/*
 * Classification task that uses the base text-task parsing and reports the ClassifyTask type
 * letter.
 */
namespace Campus.Catalog.Converter.Scorm.NodeLoaders.CombinedTasks
{
  public class TGroupTask : TBaseTextTask
  {
    public override int GetTypeLetter()
    {
      return (int)SpecificTypeLetters.ClassifyTask;
    }
  }
}
