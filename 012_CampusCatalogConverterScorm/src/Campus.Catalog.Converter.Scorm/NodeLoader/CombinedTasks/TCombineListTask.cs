/*
 * Turns an HTML table inside a task item into answer rows for a list-matching task, one answer row
 * per table cell. A cell's table row becomes its OrderNumber and its column becomes its Group.
 * Cells are found by regex rather than through a DOM, and a per-column map of rowspans places each
 * cell in the column it really occupies. Each row must reach the same width as the row before it,
 * and the item's replacement is the task ID.
 */
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;



namespace Campus.Catalog.Converter.Scorm.NodeLoaders.CombinedTasks
{
  public class TCombineListTask : TBaseTextTask
  {
    protected override string InnerParse(NorlavexCombinedTask.CombinedTaskRow taskRow, TTaskItemDesc match)
    {
      // Maps a column to the first row index not yet covered in it. A cell at row 0 with rowspan=2
      // leaves 2 here, so row 1 skips that column.
      Dictionary<int, int> rowspanInColumn = new Dictionary<int, int>();
      int rowCounter = 0, columnCounter = 0, columnsCount = 0;

      foreach (Match trMatches in Regex.Matches(match.htmlText, @"\<tr.*?\>(.*?)\</tr\>",
          RegexOptions.IgnoreCase | RegexOptions.Singleline))
      {
        columnCounter = 0;
        foreach (Match tdMatch in Regex.Matches(trMatches.Groups[1].Value,
          @"\<td((?!rowspan).)*?(rowspan=""*([\d]+)""*){0,1}((?!rowspan).)*?\>(.*?)\</td\>",
          RegexOptions.IgnoreCase | RegexOptions.Singleline))
        {

          // Skips columns still held by a rowspan from a row above.
          while (rowspanInColumn.ContainsKey(columnCounter) && rowspanInColumn[columnCounter] > rowCounter)
          {
            columnCounter++;
          }

          if (!rowspanInColumn.ContainsKey(columnCounter))
          {
            rowspanInColumn.Add(columnCounter, 0);
          }

          int rowspan = 0;
          // Group 3 holds the rowspan digits. Without the attribute TryParse fails, and the cell
          // covers only its own row.
          if (int.TryParse(tdMatch.Groups[3].Value, out rowspan))
          {
            rowspanInColumn[columnCounter] += (rowspan - 1);
          }

          string answerText = THTMLTextHelper.RemoveBorderHTMLTags(tdMatch.Groups[5].Value);
          if (string.IsNullOrEmpty(answerText))
          {
            throw new TracedException("Для строки ({0}, {1}) вопроса сопоставления списка определен пустой текст ответа.", rowCounter, columnCounter);
          }

          NorlavexCombinedTask.CombinedAnswerRow newCombinedAnswerRow = taskRow.Table.DataSet.As<NorlavexCombinedTask>().
            CombinedAnswer.NewCombinedAnswerRow();
          newCombinedAnswerRow.CombinedAnswerID = System.Guid.NewGuid();
          newCombinedAnswerRow.CombinedTaskRow = taskRow;
          newCombinedAnswerRow.OrderNumber = rowCounter;
          newCombinedAnswerRow.Group = columnCounter;
          newCombinedAnswerRow.AnswerText = answerText;

          taskRow.Table.DataSet.As<NorlavexCombinedTask>().
            CombinedAnswer.AddCombinedAnswerRow(newCombinedAnswerRow);
          rowspanInColumn[columnCounter]++;
          columnCounter++;
        }

        // Counts the columns at the end of the row that are still covered from above, so a row
        // with fewer cells because of rowspans still reaches the full width. Example: row 0 has
        // A(rowspan=2) and B, and row 1 has only C. C lands in column 1, which gives a width of 2.
        while (rowspanInColumn.ContainsKey(columnCounter) && rowspanInColumn[columnCounter] > rowCounter)
        {
          columnCounter++;
        }

        // The first row sets the width. A row of width 0 turns off the check for the row after it.
        if (columnsCount != 0 && columnCounter != columnsCount)
        {
          throw new TracedException(
            string.Format(
            "Строка {0} таблицы содержит неверное количество колонок - {1}, ожидалось {2}",
            rowCounter, columnCounter, columnsCount));
        }
        columnsCount = columnCounter;

        rowCounter++;
      }

      return taskRow.CombinedTaskID.ToString();
    }

    public override int GetTypeLetter()
    {
      return (int)SpecificTypeLetters.CombineListTask;
    }
  }
}
