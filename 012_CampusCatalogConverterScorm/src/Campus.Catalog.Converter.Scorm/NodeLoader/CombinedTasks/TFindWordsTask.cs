/*
 * Builds a find-the-words task. The single non-action item's HTML becomes the task text, and each
 * unescaped {answer} or {wrong:answer} marker in it becomes a new answer row whose GUID replaces
 * the marker. Action items only get action rows. Parse replaces the base flow without calling it,
 * so item properties are not copied into rows.
 */
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders.CombinedTasks
{
  public class TFindWordsTask : TBaseTextTask
  {
    public override void Parse(NorlavexCombinedTask.CombinedTaskRow taskRow, List<TTaskItemDesc> match)
    {
      string taskText = ProcessItems(taskRow, match);

      StringBuilder taskTextSb = new StringBuilder();
      int lastMatchPos = 0;
      // A brace preceded by a backslash is not a marker and stays in the text as written. Example:
      // 'The {cat:dog} sat' gives WrongAnswer 'cat', AnswerText 'dog' and the text 'The <guid>
      // sat'.
      foreach (Match m in Regex.Matches(taskText, @"(?<!\\)\{(.*?)(?<!\\)(\:(.*?)(?<!\\)){0,1}\}", RegexOptions.Singleline))
      {
        taskTextSb.Append(taskText.Substring(lastMatchPos, m.Index - lastMatchPos));

        NorlavexCombinedTask.CombinedAnswerRow combinedAnswerRow = taskRow.Table.DataSet.As<NorlavexCombinedTask>().
              CombinedAnswer.NewCombinedAnswerRow();
        combinedAnswerRow.CombinedTaskRow = taskRow;
        combinedAnswerRow.CombinedAnswerID = System.Guid.NewGuid();

        // Group 2 is present only when a colon splits the marker, and the part before the colon is
        // the wrong answer.
        if (!string.IsNullOrEmpty(m.Groups[2].Value))
        {
          combinedAnswerRow.WrongAnswer = m.Groups[1].Value;
          combinedAnswerRow.AnswerText = m.Groups[3].Value;
        }
        else
        {
          combinedAnswerRow.AnswerText = m.Groups[1].Value;
        }
        taskRow.Table.DataSet.As<NorlavexCombinedTask>().
              CombinedAnswer.AddCombinedAnswerRow(combinedAnswerRow);
        taskTextSb.Append(combinedAnswerRow.CombinedAnswerID);

        lastMatchPos = m.Index + m.Length;
      }

      taskTextSb.Append(taskText.Substring(lastMatchPos, taskText.Length - lastMatchPos));

      // An empty item list fails here. The first item's replacement becomes the task ID, even if
      // ProcessItems gave it an action ID.
      match[0].Replacement = taskRow.CombinedTaskID.ToString();
      taskRow.TaskText = taskTextSb.ToString();
    }

    public override int GetTypeLetter()
    {
      return (int)SpecificTypeLetters.FindWordsTask;
    }

    /// <summary>
    /// Processes items in list 
    /// </summary>
    /// <returns>htmlText of item</returns>
    protected string ProcessItems(NorlavexCombinedTask.CombinedTaskRow taskRow, List<TTaskItemDesc> match)
    {
      // An empty string means no text item has been taken yet. Once an item with non-empty HTML is
      // taken, any later text item throws.
      string itemHtmlText = "";

      foreach (TTaskItemDesc taskItemDesc in match)
      {
        if (taskItemDesc.values.ContainsKey("action"))
        {
          // Action items here get only an action row; their properties and ActionType are not set.
          taskItemDesc.Replacement = AddActionRow(taskRow).CombinedActionID.ToString();
        }
        else
        {
          if (itemHtmlText != "")
          {
            throw new TracedException("Для задания задано более одного элемента.");
          }
          itemHtmlText = taskItemDesc.htmlText;
        }
      }

      return itemHtmlText;
    }
  }
}
