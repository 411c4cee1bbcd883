/*
 * Turns a comma-separated item into one ordered group of answer rows. Each item gets a fresh group
 * number, so several sequences can share one task.
 */
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;
using System.Text.RegularExpressions;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders.CombinedTasks
{
  public class TOrderTask : TBaseTextTask
  {

    protected override string InnerParse(NorlavexCombinedTask.CombinedTaskRow taskRow, TTaskItemDesc match)
    {
      // The next group is one above the highest group in use, or 0 if the task has no answers.
      // Existing groups 0 and 1 give 2.
      int group = 0;
      foreach (var r in taskRow.GetCombinedAnswerRows())
      {
        if (group <= r.Group)
        {
          group = r.Group + 1;
        }
      }

      int orderNumber = 0;
      // Splits on commas not preceded by a backslash; the backslash itself stays in the piece. 'a,
      // b' yields 'a' with order 0 and 'b' with order 1, tags removed and trimmed.
      foreach (string orderedText in Regex.Split(match.htmlText, @"(?<!\\),"))
      {
        string answerText = THTMLTextHelper.RemoveHTMLTags(orderedText);
        if (string.IsNullOrEmpty(answerText))
        {
          throw new TracedException("Для строки вопроса списка определен пустой текст ответа {0}.", group);
        }

        NorlavexCombinedTask.CombinedAnswerRow newRow = taskRow.Table.DataSet.As<NorlavexCombinedTask>().CombinedAnswer.NewCombinedAnswerRow();
        newRow.CombinedAnswerID = System.Guid.NewGuid();
        newRow.CombinedTaskRow = taskRow;
        newRow.OrderNumber = orderNumber++;
        newRow.Group = group;
        newRow.AnswerText = answerText;

        taskRow.Table.DataSet.As<NorlavexCombinedTask>().
            CombinedAnswer.AddCombinedAnswerRow(newRow);
      }

      // The replacement carries the group number, for example '<taskId>_2'.
      return taskRow.CombinedTaskID.ToString() + "_" + group;
    }

    public override int GetTypeLetter()
    {
      return (int)SpecificTypeLetters.OrderTask;
    }
  }
}
