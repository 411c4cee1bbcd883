using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Catalog.Converter.Scorm.OldFormatQuestions
{
    /// <summary>
    /// Открытый вопрос старого формата (тип 4): параграфы текста вопроса и строка "Ответ: слово",
    /// варианты правильного ответа разделяются ";" (Position - порядок варианта с 0)
    /// </summary>
    public static class TOpenParser
    {
        public static int Parse(NorlavexScormData.NodeRow node, XmlNodeList paras, int index, NorlavexScormData ds, XmlNamespaceManager nm, string sourceDir)
        {
            StringBuilder questionText = new StringBuilder();
            StringBuilder caption = new StringBuilder();
            string rightAnswers = "";
            for (; index < paras.Count && !TManyManyParser.IsQuestionHeader(paras[index], nm); index++)
            {
                XmlNode para = paras[index];
                Match m = TManyManyParser.RightAnswers.Match(para.InnerText);
                if (m.Success)
                    rightAnswers = m.Groups[2].Value;
                else if (para.InnerText.Trim() != "")
                {
                    questionText.Append(TManyManyParser.GetParaXml(para, nm, sourceDir));
                    caption.Append(para.InnerText);
                }
            }
            TManyManyParser.AddQuestion(ds, node, questionText.ToString());

            int position = 0;
            foreach (string answer in rightAnswers.Split(';'))
            {
                if (answer.Trim() == "")
                    continue;
                DataRow row = TManyManyParser.NewAnswer(ds, node);
                row["AnswerText"] = "<w:p>" + TManyManyParser.GetRunXml(answer.Trim()) + "</w:p>";
                row["Position"] = position++;
                ds.Tables["Answer"].Rows.Add(row);
            }
            if (position == 0)
                throw new TracedException(rsErrors.ManyFromManyError, caption.ToString());
            return index;
        }
    }
}
