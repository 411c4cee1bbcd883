/*
 * Single-choice task that relies fully on the base text-task parsing and reports the RadioTask
 * type letter.
 */
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders.CombinedTasks
{
  public class TRadioTask : TBaseTextTask
  {
    public override int GetTypeLetter()
    {
      return (int)SpecificTypeLetters.RadioTask;
    }
  }
}
