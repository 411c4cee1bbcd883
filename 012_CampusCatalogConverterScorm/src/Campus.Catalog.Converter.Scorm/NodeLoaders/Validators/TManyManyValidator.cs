/*
 * Validates choice questions. After the base checks, a node's answers must be distinct by text and
 * include at least one right and one wrong answer. With AllowSeveralAnswers false, a second right
 * answer fails at once. With it true, at least two right answers are required. Right, right, wrong
 * passes in multi mode and fails in single mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.BaseEngine.Utils;
using System.Data;

namespace Campus.Catalog.Converter.Scorm.Validators
{
  public class TManyManyValidator : TBaseQuestionValidator
  {
    /// <summary>
    /// Set once by the constructor. It selects single-answer or multi-answer rules.
    /// </summary>
    private bool AllowSeveralAnswers;
    public TManyManyValidator(bool AllowSeveralAnswers)
    {
      this.AllowSeveralAnswers = AllowSeveralAnswers;
    }

    public override void Validate(NorlavexScormData.NodeRow node)
    {
      base.Validate(node);
      DataTable dtAnswer = node.Table.DataSet.Tables["Answer"];
      if (dtAnswer == null)
        throw new TracedException("Таблица Answer не найдена.");

      DataRow[] rows = dtAnswer.Select("NodeID='" + node.NodeID.ToString() + "'");
      if (rows.Length == 0)
        throw new TracedException("Вопрос '{0}' не содержит ответов.", node.Caption);

      List<string> answers = new List<string>();

      DataRow Question = node.Table.DataSet.Tables["Question"].Rows.Find(node.NodeID);

      bool FindRightAnswer = false;
      bool FindWrongAnswer = false;


      int RightAnswerCount = 0;

      foreach (DataRow dr in rows)
      {
        //Проверка на одинаковые ответы
        if (answers.Contains((string)dr["AnswerText"]))
        {
          throw new TracedException("В вопросе {0} повторяется ответ {1}.", GetQuestionText(node), dr["AnswerText"]);
        }
        answers.Add((string)dr["AnswerText"]);

        //Проверка правильности правильных ответов
        if ((bool)dr["IsRight"])
        {
          // This check runs inside the loop, so it fires at the second right answer, before the
          // later checks.
          if ((!AllowSeveralAnswers) && (FindRightAnswer))
          {
            throw new TracedException("Вопрос '{0}' содержит несколько правильных ответов.", GetQuestionText(node));
          }

          FindRightAnswer = true;
          RightAnswerCount++;
        }
        else
        {
          FindWrongAnswer = true;
        }

      }
      //Проверка на наличие верных ответов
      if (!FindRightAnswer)
      {
        throw new TracedException("Вопрос '{0}' не содержит правильных ответов.", GetQuestionText(node));
      }

      //Проверка на наличие неверных ответов
      if (!FindWrongAnswer)
      {
        throw new TracedException("Вопрос '{0}' не содержит неправильных ответов.", GetQuestionText(node));
      }

      // One right and three wrong answers in multi mode pass the earlier checks but fail here.
      if ((AllowSeveralAnswers) && (RightAnswerCount < 2))
        throw new TracedException("Вопрос '{0}' должен содержать не менее двух правильных ответов.", GetQuestionText(node));


    }
  }
}
