/*
 * Holds the check shared by question validators: the node must have a Question row with non-empty
 * QuestionText. GetQuestionText returns that text with tags stripped, for use in error messages.
 */
using System;
using System.Linq;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.BaseEngine.Utils;
using System.Data;
using System.Text.RegularExpressions;

namespace Campus.Catalog.Converter.Scorm.Validators
{
  public class TBaseQuestionValidator : IQuestionValidator
  {
    public virtual void Validate(NorlavexScormData.NodeRow node)
    {
      ParamMissedException.CheckParam(node, "node");

      DataTable dtQuestion = node.Table.DataSet.Tables["Question"];
      if (dtQuestion == null)
        throw new TracedException("Таблица Question не найдена.");

      // The NodeID is compared as a quoted string. Only the first matching row is checked.
      DataRow[] rows = dtQuestion.Select("NodeID='" + node.NodeID.ToString() + "'");
      if (rows.Length == 0)
        throw new TracedException("Запись о вопросе с ид '{0}' '{1}' не найдена.", node.NodeID, node.Caption);

      // Both a DBNull and an empty string count as missing text.
      if (rows[0]["QuestionText"] == DBNull.Value || (string)rows[0]["QuestionText"] == "")
        throw new TracedException("Для вопроса с ИД '{0}' не найден текст вопроса.", node.NodeID);

      
    }

    public string GetQuestionText(NorlavexScormData.NodeRow node)
    {
      // Rows.Find relies on the Question table's primary key on NodeID. Regex removes anything
      // between angle brackets, so "<b>2+2</b>?" becomes "2+2?".
      DataRow QuestionRow = node.Table.DataSet.Tables["Question"].Rows.Find(node.NodeID);
      return Regex.Replace((string)QuestionRow["QuestionText"], @"<[^>]*>", "");
    }
  }
}
