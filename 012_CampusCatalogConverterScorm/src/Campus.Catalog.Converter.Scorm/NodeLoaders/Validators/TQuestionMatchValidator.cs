/*
 * Validates matching questions: base checks, more than two pair rows, and no text repeated
 * anywhere among both pair columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Campus.Catalog.Converter.Scorm.Data;
using System.Data;
using Campus.BaseEngine.Utils;

namespace Campus.Catalog.Converter.Scorm.Validators
{
  public class TQuestionMatchValidator : TBaseQuestionValidator
  {
    public override void Validate(NorlavexScormData.NodeRow node)
    {
      base.Validate(node);

      DataTable dtAnswer = node.Table.DataSet.Tables["Answer"];
      if (dtAnswer == null)
        throw new TracedException("Таблица Answer не найдена.");

      DataRow[] rows = dtAnswer.Select("NodeID='" + node.NodeID.ToString() + "'");
      // The condition is <= 2, so two pairs fail with the "no answers" message. At least three
      // pairs are needed.
      if (rows.Length <= 2)
        throw new TracedException("Вопрос '{0}' не содержит ответов.", GetQuestionText(node));

      List<string> answers = new List<string>();

      foreach (DataRow dr in rows)
      {
        //Проверка на одинаковые ответы

        if (answers.Contains((string)dr["AnswerText1"]))
        {
          throw new TracedException("В вопросе {0} повторяется ответ {1}.", GetQuestionText(node), dr["AnswerText1"]);
        }

        answers.Add((string)dr["AnswerText1"]);

        if (answers.Contains((string)dr["AnswerText2"]))
        {
          throw new TracedException("В вопросе {0} повторяется ответ {1}.", GetQuestionText(node), dr["AnswerText2"]);
        }

        answers.Add((string)dr["AnswerText2"]);

      }

    }
  }
}
