/*
 * Sound task whose Parse override only delegates to the base, so it parses exactly like any text
 * task and reports the SoundTask letter.
 */
using Campus.Catalog.Converter.Scorm.Data;
using System.Collections.Generic;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders.CombinedTasks
{
  public class TSoundTask : TBaseTextTask
  {
    public override void Parse(NorlavexCombinedTask.CombinedTaskRow taskRow, List<TTaskItemDesc> match)
    {
      base.Parse(taskRow, match);
    }

    public override int GetTypeLetter()
    {
      return (int)SpecificTypeLetters.SoundTask;
    }
  }
}
