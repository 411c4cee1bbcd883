/*
 * Text-entry task whose answer text is the item's HTML with every tag removed and whitespace
 * trimmed, so '<b>Paris</b> ' is stored as 'Paris'.
 */
using Campus.Catalog.Converter.Scorm.Data;
using System;
using System.Text.RegularExpressions;


namespace Campus.Catalog.Converter.Scorm.NodeLoaders.CombinedTasks
{
  public class TTextTask : TBaseTextTask
  {
    public override int GetTypeLetter()
    {
      return (int)SpecificTypeLetters.TextTask;
    }

    protected override string GetAnswerText(TTaskItemDesc taskItemDesc)
    {
      if (taskItemDesc == null) throw new ArgumentNullException("taskItemDesc");

      return Regex.Replace(taskItemDesc.htmlText, @"\<[^\>]*\>", "").Trim();
    }
  }
}
