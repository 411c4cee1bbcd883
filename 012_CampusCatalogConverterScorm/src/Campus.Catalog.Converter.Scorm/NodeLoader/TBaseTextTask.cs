/*
 * Shared parsing for combined-task items. Each item becomes either an action row or, through the
 * InnerParse hook, answer rows, and its Replacement receives the GUID of what was created. Item
 * key/value pairs are copied onto matching columns of the task row and the new row, matched by
 * column name without regard to case. Subclasses choose the type letter and may override
 * InnerParse or GetAnswerText. THTMLTextHelper supplies tag stripping.
 */
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;



namespace Campus.Catalog.Converter.Scorm.NodeLoaders.CombinedTasks
{
  public abstract class TBaseTextTask : ICombinedTask
  {
    public abstract int GetTypeLetter();

    public virtual void Parse(NorlavexCombinedTask.CombinedTaskRow taskRow, List<TTaskItemDesc> match)
    {
      ParamMissedException.CheckParam(taskRow, "taskRow");
      ParamMissedException.CheckParam(match, "match");
      foreach (TTaskItemDesc taskItemDesc in match)
      {
        // Either key makes the item an action, and its properties go to both the task row and the
        // action row.
        if (taskItemDesc.values.ContainsKey("action") || taskItemDesc.values.ContainsKey("message"))
        {
          NorlavexCombinedTask.CombinedActionRow row = AddActionRow(taskRow);
          ParseProperties(new DataRow[] { taskRow, row }, taskItemDesc);
          // The checks run in sequence, so later keys win. An item with both action and
          // answerscontainer ends as AnswersContainer. An item with action and message ends as
          // Message, with its HTML as ActionText.
          if (taskItemDesc.values.ContainsKey("action"))
          {
            row.ActionType = (int)CombinedActionType.Javascript;
          }
          if (taskItemDesc.values.ContainsKey("message"))
          {
            row.ActionType = (int)CombinedActionType.Message;
            row.ActionText = taskItemDesc.htmlText;
          }
          if (taskItemDesc.values.ContainsKey("answerscontainer"))
          {
            row.ActionType = (int)CombinedActionType.AnswersContainer;
          }
          taskItemDesc.Replacement = row.CombinedActionID.ToString();
        }
        else
        {
          // All other items go to the subclass hook, which returns the replacement string.
          taskItemDesc.Replacement = InnerParse(taskRow, taskItemDesc);
        }
      }
    }

    protected NorlavexCombinedTask.CombinedAnswerRow AddAnswerRow(NorlavexCombinedTask.CombinedTaskRow taskRow, TTaskItemDesc taskItemDesc)
    {
      NorlavexCombinedTask.CombinedAnswerRow newAnswerRow = taskRow.Table.DataSet.As<NorlavexCombinedTask>().CombinedAnswer.NewCombinedAnswerRow();
      newAnswerRow.CombinedTaskRow = taskRow;
      newAnswerRow.CombinedAnswerID = Guid.NewGuid();
      // The answer text comes from the overridable hook; the base version uses the raw HTML.
      newAnswerRow.AnswerText = GetAnswerText(taskItemDesc);

      taskRow.Table.DataSet.As<NorlavexCombinedTask>().
          CombinedAnswer.AddCombinedAnswerRow(newAnswerRow);

      return newAnswerRow;
    }

    virtual protected string GetAnswerText(TTaskItemDesc taskItemDesc)
    {
      return taskItemDesc.htmlText;
    }

    protected NorlavexCombinedTask.CombinedActionRow AddActionRow(NorlavexCombinedTask.CombinedTaskRow taskRow)
    {
      NorlavexCombinedTask.CombinedActionRow newActionRow = taskRow.Table.DataSet.As<NorlavexCombinedTask>().CombinedAction.NewCombinedActionRow();
      newActionRow.CombinedActionID = Guid.NewGuid();
      newActionRow.CombinedTaskRow = taskRow;

      taskRow.Table.DataSet.As<NorlavexCombinedTask>().
          CombinedAction.AddCombinedActionRow(newActionRow);

      return newActionRow;
    }

    /// <summary>
    /// For each item key, every given row whose table has a column of that name, ignoring case,
    /// receives the value, so one key can set the task row and the new row at once. Two column
    /// names that differ only in case make the map's Add throw.
    /// </summary>
    protected void ParseProperties(DataRow[] rows, TTaskItemDesc match)
    {
      Dictionary<DataRow, Dictionary<string, DataColumn>> columns = new Dictionary<DataRow, Dictionary<string, DataColumn>>();
      Dictionary<string, DataColumn> rowColumn;
      foreach (DataRow row in rows)
      {
        rowColumn = new Dictionary<string, DataColumn>();
        foreach (DataColumn column in row.Table.Columns)
        {
          rowColumn.Add(column.ColumnName.ToLower(), column);
        }
        columns.Add(row, rowColumn);
      }

      foreach (KeyValuePair<string, string> keyValue in match.values)
      {
        foreach (KeyValuePair<DataRow, Dictionary<string, DataColumn>> column in columns)
        {
          if (column.Value.ContainsKey(keyValue.Key.ToLower()))
          {
            SetFieldValue(column.Key, column.Value[keyValue.Key.ToLower()], keyValue.Value);
          }
        }
      }
    }

    /// <summary>
    /// A boolean column is set to true whatever the value, so the key's presence alone acts as the
    /// flag. Other columns get the string.
    /// </summary>
    private void SetFieldValue(DataRow taskRow, DataColumn taskColumn, string value)
    {
      if (taskColumn.DataType == typeof(bool))
      {
        taskRow[taskColumn] = true;
        return;
      }
      taskRow[taskColumn] = value;
    }

    /// <summary>
    /// Default: one answer row per item, with properties copied to the task and answer rows and the
    /// answer GUID returned as the item's replacement.
    /// </summary>
    protected virtual string InnerParse(NorlavexCombinedTask.CombinedTaskRow taskRow, TTaskItemDesc match)
    {
      NorlavexCombinedTask.CombinedAnswerRow newRow = AddAnswerRow(taskRow, match);

      ParseProperties(new DataRow[] { taskRow, newRow }, match);


      return newRow.CombinedAnswerID.ToString();
    }
  }

  /// <summary>
  /// Класс, содержащий методы для работы с HTML-текстом
  /// </summary>
  public class THTMLTextHelper
  {
    /// <summary>
    /// Удаляет HTML-разметку со входящей строки
    /// </summary>
    /// <param name="HTML">Входящая html-строка</param>
    /// <returns>Строка без html-разметки</returns>
    public static string RemoveHTMLTags(string HTML)
    {
      // The lazy match removes each tag up to its first '>', then the result is trimmed.
      // '<b>Yes</b> ' gives 'Yes'.
      return Regex.Replace(HTML, @"\<.*?\>", "").Trim();
    }

    /// <summary>
    /// Возвращает входящую строку без изменений.
    /// </summary>
    /// <param name="HTML">HTML-строка для обработки.</param>
    /// <returns>Входящая строка.</returns>
    public static string RemoveBorderHTMLTags(string HTML)
    {
      return HTML;
    }
  }
}
