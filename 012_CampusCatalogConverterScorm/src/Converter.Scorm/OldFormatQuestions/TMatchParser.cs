using System;
using System.Data;
using System.Text;
using System.Xml;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Catalog.Converter.Scorm.OldFormatQuestions
{
    /// <summary>
    /// Вопрос старого формата на соответствие (тип 3): параграфы текста вопроса и таблица из двух колонок,
    /// каждая непустая строка - пара соответствия (AnswerText1, AnswerText2)
    /// </summary>
    public static class TMatchParser
    {
        public static int Parse(NorlavexScormData.NodeRow node, XmlNodeList paras, int index, NorlavexScormData ds, XmlNamespaceManager nm, string sourceDir)
        {
            StringBuilder questionText = new StringBuilder();
            StringBuilder caption = new StringBuilder();
            int pairs = 0;
            for (; index < paras.Count && !TManyManyParser.IsQuestionHeader(paras[index], nm); index++)
            {
                XmlNode para = paras[index];
                if (para.Name == "w:tbl")
                {
                    foreach (XmlNode tr in para.SelectNodes("w:tr", nm))
                    {
                        XmlNodeList tcs = tr.SelectNodes("w:tc", nm);
                        if (tcs.Count != 2)
                            throw new TracedException(rsErrors.ManyFromManyError, caption.ToString());
                        if (tr.InnerText.Trim() == "")
                            continue;
                        DataRow row = TManyManyParser.NewAnswer(ds, node);
                        row["AnswerText1"] = TManyManyParser.GetCellXml(tcs[0], nm, sourceDir);
                        row["AnswerText2"] = TManyManyParser.GetCellXml(tcs[1], nm, sourceDir);
                        ds.Tables["Answer"].Rows.Add(row);
                        pairs++;
                    }
                }
                else if (para.InnerText.Trim() != "")
                {
                    questionText.Append(TManyManyParser.GetParaXml(para, nm, sourceDir));
                    caption.Append(para.InnerText);
                }
            }
            TManyManyParser.AddQuestion(ds, node, questionText.ToString());
            if (pairs == 0)
                throw new TracedException(rsErrors.ManyFromManyError, caption.ToString());
            return index;
        }
    }
}
