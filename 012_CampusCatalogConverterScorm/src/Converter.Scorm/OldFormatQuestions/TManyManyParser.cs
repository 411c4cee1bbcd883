using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Catalog.Converter.Scorm.OldFormatQuestions
{
    /// <summary>
    /// Вопрос старого формата с выбором одного (тип 1) или нескольких (тип 2) ответов: параграфы текста вопроса,
    /// ответы - параграфы с меткой "1)", "1." или "а)" (набранной или нумерацией списка ворда) либо строки таблицы
    /// (метка, текст ответа), затем строка правильных ответов "Ответ: 2" ("Ответ: а, в").
    /// </summary>
    public static class TManyManyParser
    {
        /// <summary>
        /// Метка ответа в начале параграфа: номер или буква (группа 1)
        /// </summary>
        private static readonly Regex AnswerLabel = new Regex(@"^\s*([0-9]+(?=[\.\)])|[а-яёa-z](?=\)))[\.\)]\s*", RegexOptions.IgnoreCase);

        /// <summary>
        /// Строка правильных ответов (группа 2 - ответы)
        /// </summary>
        internal static readonly Regex RightAnswers = new Regex(@"^\s*(правильн\S*\s+)?ответ\S*\s*:(.*)$", RegexOptions.IgnoreCase);

        public static int Parse(NorlavexScormData.NodeRow node, XmlNodeList paras, int index, NorlavexScormData ds, XmlNamespaceManager nm, string sourceDir)
        {
            StringBuilder questionText = new StringBuilder();
            StringBuilder caption = new StringBuilder();
            List<string> labels = new List<string>();
            List<string> answers = new List<string>();
            string rightAnswers = "";
            for (; index < paras.Count && !IsQuestionHeader(paras[index], nm); index++)
            {
                XmlNode para = paras[index];
                if (para.Name == "w:tbl")
                {
                    // метка - в первой ячейке (если ячейка одна - номер строки), текст ответа - в последней
                    foreach (XmlNode tr in para.SelectNodes("w:tr", nm))
                    {
                        XmlNodeList tcs = tr.SelectNodes("w:tc", nm);
                        labels.Add(tcs.Count > 1 ? tcs[0].InnerText.Trim().TrimEnd(')', '.').ToLower() : (labels.Count + 1).ToString());
                        answers.Add(GetCellXml(tcs[tcs.Count - 1], nm, sourceDir));
                    }
                    continue;
                }
                if (para.InnerText.Trim() == "")
                    continue;
                if (RightAnswers.IsMatch(para.InnerText))
                {
                    rightAnswers = RightAnswers.Match(para.InnerText).Groups[2].Value;
                    continue;
                }
                XmlNode listLabel = para.SelectSingleNode("w:pPr/w:listPr/wx:t/@wx:val", nm);
                Match label = AnswerLabel.Match(listLabel != null ? listLabel.Value : para.InnerText);
                if (label.Success)
                {
                    labels.Add(label.Groups[1].Value.ToLower());
                    answers.Add(GetParaXml(CutLabel(para, nm, listLabel != null ? 0 : label.Length), nm, sourceDir));
                }
                else if (answers.Count > 0)
                    answers[answers.Count - 1] += GetParaXml(para, nm, sourceDir);
                else
                {
                    questionText.Append(GetParaXml(para, nm, sourceDir));
                    caption.Append(para.InnerText);
                }
            }
            AddQuestion(ds, node, questionText.ToString());

            bool[] isRight = new bool[answers.Count];
            try
            {
                foreach (string item in rightAnswers.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string answerLabel = item.TrimEnd(')', '.').ToLower();
                    if (!Regex.IsMatch(answerLabel, "^([0-9]+|[а-яёa-z])$"))
                        throw new TracedException(rsErrors.AnswerIndexIsWrong, item);
                    if (!labels.Contains(answerLabel))
                        throw new TracedException(rsErrors.AnswerIndexNotFound, item);
                    isRight[labels.IndexOf(answerLabel)] = true;
                }
            }
            catch (Exception ex)
            {
                throw new TracedException(rsErrors.ManyFromManyError, caption.ToString(), ex);
            }
            // без ответов или без правильного ответа вопрос не разобран
            if (Array.IndexOf(isRight, true) < 0)
                throw new TracedException(rsErrors.ManyFromManyError, caption.ToString());

            for (int i = 0; i < answers.Count; i++)
            {
                DataRow row = NewAnswer(ds, node);
                row["AnswerText"] = answers[i];
                row["IsRight"] = isRight[i];
                ds.Tables["Answer"].Rows.Add(row);
            }
            return index;
        }

        /// <summary>
        /// Заголовок вопроса "N. … задания: T … Вес: W" (номер - в тексте или нумерацией списка ворда)
        /// </summary>
        internal static bool IsQuestionHeader(XmlNode para, XmlNamespaceManager nm)
        {
            return para.Name == "w:p" && para.InnerText.Contains("задания")
                && (Regex.IsMatch(para.InnerText, "^[0-9]+") || para.SelectSingleNode("w:pPr/w:listPr/wx:t/@wx:val", nm) != null);
        }

        /// <summary>
        /// Копия параграфа ответа без метки: без нумерации списка и без первых cut символов текста
        /// </summary>
        private static XmlNode CutLabel(XmlNode para, XmlNamespaceManager nm, int cut)
        {
            XmlNode answer = para.CloneNode(true);
            foreach (XmlNode listPr in answer.SelectNodes("w:pPr/w:listPr", nm))
                listPr.ParentNode.RemoveChild(listPr);
            foreach (XmlNode t in answer.SelectNodes("descendant::w:t", nm))
            {
                int n = Math.Min(cut, t.InnerText.Length);
                t.InnerText = t.InnerText.Substring(n);
                cut -= n;
            }
            return answer;
        }

        /// <summary>
        /// Разметка параграфа (или таблицы); параграф со ссылками на рисунки "[рис…]" собирается заново:
        /// его текст и внешние рисунки - файлы каталога исходного документа (имя без расширения - любое расширение)
        /// </summary>
        internal static string GetParaXml(XmlNode para, XmlNamespaceManager nm, string sourceDir)
        {
            string text = para.InnerText;
            if (para.Name != "w:p" || !text.Contains("[рис"))
                return para.OuterXml;

            XmlNode pPr = para.SelectSingleNode("w:pPr", nm);
            StringBuilder sb = new StringBuilder("<w:p>" + (pPr != null ? pPr.OuterXml : ""));
            int pos = 0;
            foreach (Match m in Regex.Matches(text, @"\[(рис[^\]]*)\]"))
            {
                sb.Append(GetRunXml(text.Substring(pos, m.Index - pos)));
                string file = Path.Combine(sourceDir, m.Groups[1].Value);
                if (!File.Exists(file))
                {
                    string[] files = Directory.GetFiles(sourceDir, m.Groups[1].Value + ".*");
                    if (files.Length == 0)
                        throw new TracedException(rsErrors.FileNotFound, file);
                    file = files[0];
                }
                using (Image image = Image.FromFile(file))
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "<w:r><w:pict><v:shape style=\"width:{1:0.#}pt;height:{2:0.#}pt\"><v:imagedata src=\"{0}\"/></v:shape></w:pict></w:r>",
                        SecurityElement.Escape(file), image.Width * 72 / image.HorizontalResolution, image.Height * 72 / image.VerticalResolution);
                }
                pos = m.Index + m.Length;
            }
            return sb.Append(GetRunXml(text.Substring(pos))).Append("</w:p>").ToString();
        }

        /// <summary>
        /// Разметка параграфов ячейки таблицы
        /// </summary>
        internal static string GetCellXml(XmlNode tc, XmlNamespaceManager nm, string sourceDir)
        {
            StringBuilder sb = new StringBuilder();
            foreach (XmlNode para in tc.SelectNodes("w:p", nm))
                sb.Append(GetParaXml(para, nm, sourceDir));
            return sb.ToString();
        }

        /// <summary>
        /// Фрагмент текста без оформления
        /// </summary>
        internal static string GetRunXml(string text)
        {
            return text == "" ? "" : "<w:r><w:t>" + SecurityElement.Escape(text) + "</w:t></w:r>";
        }

        internal static void AddQuestion(NorlavexScormData ds, NorlavexScormData.NodeRow node, string questionText)
        {
            DataRow row = ds.Tables["Question"].NewRow();
            row["NodeID"] = node.NodeID;
            row["QuestionText"] = questionText;
            ds.Tables["Question"].Rows.Add(row);
        }

        internal static DataRow NewAnswer(NorlavexScormData ds, NorlavexScormData.NodeRow node)
        {
            DataRow row = ds.Tables["Answer"].NewRow();
            row["AnswerID"] = Guid.NewGuid();
            row["NodeID"] = node.NodeID;
            return row;
        }
    }
}
