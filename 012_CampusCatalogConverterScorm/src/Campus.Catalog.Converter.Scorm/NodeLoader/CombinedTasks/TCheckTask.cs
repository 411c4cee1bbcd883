/*
 * Check task that keeps the base text-task parsing and reports the CheckTask type letter.
 */
namespace Campus.Catalog.Converter.Scorm.NodeLoaders.CombinedTasks
{
  public class TCheckTask : TBaseTextTask
  {
    public override int GetTypeLetter()
    {
      return (int)SpecificTypeLetters.CheckTask;
    }
  }
}
